/*
 * Builds statistic graphs for the request's statistics codes by combining stored summary records
 * with statistics computed from raw binary records. It first narrows the requested voltage/current
 * codes to statistics codes, then fetches summary records and nominal values in one DAL package
 * and merges each code's summary vectors into a single StatisticData. Binary records are then
 * pulled in fixed-size time windows for the span before the first summary interval and, when
 * flagged, for the span after the last one. Each record goes through a MathProcessor whose
 * computed statistics are added into the same per-code map. Finally one StatisticGraph per code
 * with data is added to the response, together with a coverage percentage and the fetch and
 * compute timings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Node.DAL;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.RequestResponse.Node.Graph;
using FENROBEX.Node.DAL.Request;
using FENROBEX.DAL.Request;
using FENROBEX.Logger;
using FENROBEX.Server.Common.Data;
using FENROBEX.Node.Common.Data;
using FENROBEX.Node.MathTools;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Node.Common.Data;
using FENROBEX.Node.Common;

namespace FENROBEX.Node.DataComposers.GraphComposer
{
    /// <summary>
    /// This class handle readings of realtime data and prepearing all graphs defined in prequest
    /// </summary>
    public sealed partial class GraphComposerHandler
    {
        #region Compose / General / Statistics
        /// <summary>
        /// Compose only Statistics codes from VoltageCurrent
        /// </summary>
        private void ComposeStatisticsSummaryParameterGraph()
        {
            
#region get statistic codes to be processed
            // Only voltage/current codes that are StatisticsCode and not DataExistenceCode survive
            // the two filters, so later casts of these entries to StatisticsCode and
            // VoltageCurrentCode hold for every element.
            HashSet<ParameterCode> statisticCodes = new HashSet<ParameterCode>();
            var vc_codes = _GraphCodeCollection.GetCodes<VoltageCurrentCode>();
            vc_codes.RemoveWhere(p => !(p is StatisticsCode));
            vc_codes.RemoveWhere(p => p is DataExistenceCode);
            foreach (VoltageCurrentCode v in vc_codes)
            {
                statisticCodes.Add(v);
            }
            // With no statistics codes requested there is nothing to fetch, so no graphs and no
            // timing entries are added.
            if (statisticCodes.Count == 0)
                return;
#endregion 


            /************ using summary to load processeded statistic **/
            List<ParameterCode> processedNodeCodes = new List<ParameterCode>();
            // Per-code accumulator shared by the summary pass and both binary passes; each code
            // gets one StatisticData that later statistics are added into.
            Dictionary<ParameterCode, StatisticData> sData = new Dictionary<ParameterCode, StatisticData>();

            // This value is set per code from the summary vectors below, and the binary
            // record durations are added to it.
            double exsitingDurationInPercentFromRequestDrution = 0;
            // Runs before the stopwatch starts, so its time is not part of the fetch timing
            // recorded below.
            ComposeLinearTime();

            System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
            // Measures everything from the summary fetch through both binary passes, reported as
            // the fetching duration.
            watch.Start();

            // The same steps object is passed to every MathProcessorDataObject built from binary
            // records below.
            StatisticsSteps statisticssteps = this._DAL.GetStatisticsSteps();

            /** Collect Statistics from [h] summary **/
            SummaryRequest HRequest = new SummaryRequest();
            // statisticCodes is a set, so each code is added to the summary request once.
            foreach (ParameterCode code in statisticCodes)
            {
                HRequest.AddCode(code);
            }
            HRequest.StartTime = _Request.StartTime;
            HRequest.EndTime = _Request.EndTime;
            HRequest.OptimizeQuery = true;
            // The summary covers the whole request span at the Summary3 resolution; the binary
            // passes below fill only the parts outside the returned summary intervals.
            HRequest.Resolution = SummaryResolution.Summary3;

            NominalRequest nReq = new NominalRequest();
            // Nominals are taken at the request's end time and the same record is attached to
            // every graph built at the end.
            nReq.Time = _Request.EndTime.Ticks;
            nReq.AllNominals = true;

            DALRequestPackage package = new DALRequestPackage();
            package.AddRequest(HRequest);
            package.AddRequest(nReq);

            FENROBEX.Server.Common.Data.Package packageResponse = _DAL.RequestData(package);
            // The package must answer with exactly two items, summary first and nominal second,
            // matching the order the requests were added; any other count ends the method without
            // adding graphs.
            if (packageResponse.Items.Count != 2)
                return;

            Dictionary<ParameterCode, SummaryRecord> HResult = packageResponse.Items.First() as Dictionary<ParameterCode, SummaryRecord>;
            // The "as" casts give null on a type mismatch; a null nominal result is not checked
            // and is passed on to the graphs as is.
            NominalRecord nomianlResult = packageResponse.Items[1] as NominalRecord;

            // Without any summary result the method returns early, so the binary passes never run
            // in that case.
            if (HResult == null)
                return;
            if (HResult.Count() == 0)
                return;


            /** Collect Statistics for nodes that does not have sOm **/
            foreach (ParameterCode code in statisticCodes)
            {
                // A code missing from the summary is logged and skipped here; it can still get
                // data from the binary passes and so still produce a graph.
                if (!HResult.ContainsKey(code))
                {
                    _Logger.Report(LogType.Error, "Data not found for " + code.ToString(), SolsaVelLog.TagList(LogTag.Debug), _Request.UserName);
                    continue;
                }
                // A null record is removed from HResult, so the first value of HResult, used later
                // to set the binary time spans, is not that null entry.
                if (HResult[code] == null)
                {
                    processedNodeCodes.Add(code);
                    HResult.Remove(code);
                    continue;
                }

                // Each vector is one stored statistic block for this code; they are merged into
                // one result.
                List<StatisticData> vectors = HResult[code].GetSummaryVector<StatisticData>();

                if (vectors.Count > 0)
                {
                    // The first vector itself becomes the accumulator, so the later Add calls
                    // change that object in place.
                    StatisticData result = vectors[0];
                    // The coverage starts with the first vector's duration. Each later step adds
                    // that vector's own duration. For example, with three vectors of 10, 20 and
                    // 30 the total becomes 60.
                    exsitingDurationInPercentFromRequestDrution = result.SumDuration;

                    for (int i = 1; i < vectors.Count; i++)
                    {
                        result.Add(vectors[i]);
                        exsitingDurationInPercentFromRequestDrution += vectors[i].SumDuration;
                    }
                    // Add cannot meet a duplicate key here because statisticCodes holds each code
                    // once and sData is still filled from this loop only.
                    sData.Add(code, result);
                }
            }

            /** Collect Statistics for nodes that **does have** sOm 
             * collect binary segments before and after the [h] summary
             *  [ binary ]  -> [h]  -> [[[ latest binary ]]]
             * **/
            {
            // Starts true; only the no-summary branch below clears it, which skips the trailing
            // binary pass.
            bool addlatestHour = true;
            {
                /** Find latest existing [h] **/
                bool[] fetchVrms = new bool[4] { false, false,false,false };
                // Flags choose which binary channels to fetch. For voltage, index 0 is D and 1 to
                // 3 are A to C; for current, index 0 is the neutral RMS, 1 to 3 are A to C and 4
                // is N, matching the AddParameter checks below.
                bool[] fetchCrms = new bool[5] { false, false, false, false, false };

                // Several statistics codes can share a basic code type, so collecting them in a
                // set evaluates each type once.
                HashSet<BinaryBasedBasicCodesType> basicCodes = new HashSet<BinaryBasedBasicCodesType>();
                foreach (VoltageCurrentCode code in statisticCodes)
                {
                    basicCodes.Add(code.BinaryBasedBasicCodes);
                }

                foreach (BinaryBasedBasicCodesType basicCode in basicCodes)
                {
                    // Each basic code type sets the voltage and/or current flags for the phases it
                    // uses; for example TYPE_AB sets voltage A and B, and TYPE_LLLnnn sets both
                    // voltage and current for A, B and C. Types not listed fall to default and add
                    // no channel.
                    switch (basicCode)
                    {
                        case BinaryBasedBasicCodesType.TYPE_A:
                            fetchVrms[1] = true;
                            break;
                        case BinaryBasedBasicCodesType.TYPE_B:
                            fetchVrms[2] = true;
                            break;
                        case BinaryBasedBasicCodesType.TYPE_C:
                            fetchVrms[3] = true;
                            break;
                        case BinaryBasedBasicCodesType.TYPE_D:
                            fetchVrms[0] = true;
                            break;
                        case BinaryBasedBasicCodesType.TYPE_AB:
                            fetchVrms[1] = true;
                            fetchVrms[2] = true;
                            break;
                        case BinaryBasedBasicCodesType.TYPE_BC:
                            fetchVrms[2] = true;
                            fetchVrms[3] = true;
                            break;
                        case BinaryBasedBasicCodesType.TYPE_CA:
                            fetchVrms[3] = true;
                            fetchVrms[1] = true;
                            break;
                        case BinaryBasedBasicCodesType.TYPE_ABC:
                            fetchVrms[1] = true;
                            fetchVrms[2] = true;
                            fetchVrms[3] = true;
                            break;
                        case BinaryBasedBasicCodesType.TYPE_An:
                            fetchCrms[1] = true;
                            break;
                        case BinaryBasedBasicCodesType.TYPE_Bn:
                            fetchCrms[2] = true;
                            break;
                        case BinaryBasedBasicCodesType.TYPE_Cn:
                            fetchCrms[3] = true;
                            break;
                        case BinaryBasedBasicCodesType.TYPE_Dn:
                            fetchCrms[0] = true;
                            break;
                        case BinaryBasedBasicCodesType.TYPE_N:
                            fetchCrms[4] = true;
                            break;
                        case BinaryBasedBasicCodesType.TYPE_ABn:
                            fetchCrms[1] = true;
                            fetchCrms[2] = true;
                            break;
                        case BinaryBasedBasicCodesType.TYPE_BCn:
                            fetchCrms[2] = true;
                            fetchCrms[3] = true;
                            break;
                        case BinaryBasedBasicCodesType.TYPE_CAn:
                            fetchCrms[3] = true;
                            fetchCrms[1] = true;
                            break;
                        case BinaryBasedBasicCodesType.TYPE_ABCn:
                            fetchCrms[1] = true;
                            fetchCrms[2] = true;
                            fetchCrms[3] = true;
                            break;
                        case BinaryBasedBasicCodesType.TYPE_ABn_N:
                            fetchCrms[1] = true;
                            fetchVrms[1] = true;
                            break;
                        case BinaryBasedBasicCodesType.TYPE_BCn_N:
                            fetchCrms[2] = true;
                            fetchVrms[2] = true;
                            break;
                        case BinaryBasedBasicCodesType.TYPE_CAn_N:
                            fetchCrms[3] = true;
                            fetchVrms[3] = true;
                            break;
                        case BinaryBasedBasicCodesType.TYPE_LLNN:
                            fetchCrms[1] = true;
                            fetchVrms[1] = true;
                            fetchCrms[2] = true;
                            fetchVrms[2] = true;
                            break;
                        case BinaryBasedBasicCodesType.TYPE_NnLLn:
                            fetchCrms[2] = true;
                            fetchVrms[2] = true;
                            fetchCrms[3] = true;
                            fetchVrms[3] = true;
                            break;
                        case BinaryBasedBasicCodesType.TYPE_LnNLn:
                            fetchCrms[3] = true;
                            fetchVrms[3] = true;
                            fetchCrms[1] = true;
                            fetchVrms[1] = true;
                            break;
                        case BinaryBasedBasicCodesType.TYPE_LLLnnn:
                            fetchCrms[1] = true;
                            fetchVrms[1] = true;
                            fetchCrms[2] = true;
                            fetchVrms[2] = true;
                            fetchCrms[3] = true;
                            fetchVrms[3] = true;
                            break;
                        case BinaryBasedBasicCodesType.TYPE_EARTH:
                            fetchVrms[0] = true;
                            fetchCrms[0] = true;
                            break;
                        default:
                            break;
                    }
                }

                // The leading binary span starts at the request start and runs up to where the
                // stored summary begins.
                long nextStartTime = _Request.StartTime.Ticks;
                long nextEndTime = 0;

                // HResult can be empty here even after the earlier count check, because null
                // records were removed above; with no usable summary the binary span covers the
                // whole request and the trailing pass is skipped.
                if (HResult.Count() == 0 || HResult.Values.First()  == null || HResult.Values.First().StartTime.Count == 0)
                {
                    nextEndTime = _Request.EndTime.Ticks;
                    addlatestHour = false;
                }
                else
                {
                    // The first entry's StartTime and EndTime lists set the spans for all codes;
                    // its first start ends the leading span and its last end starts the trailing
                    // span.
                    nextEndTime = HResult.Values.First().StartTime.First();

                    long latestStoredSummaryValueEndTime = HResult.Values.First().EndTime.Last();
                    if (latestStoredSummaryValueEndTime < _Request.EndTime.Ticks)
                    {
                        addlatestHour = true;
                    }
                }

                // The first window is one pool size long, clamped so it never ends after the span
                // end.
                long endstarttime = nextStartTime + TIME_FOR_BINARY_RECORDE_TO_POOL_FROM_DB;
                if (endstarttime > nextEndTime)
                    endstarttime = nextEndTime;

                // Walk through with a window of 10 ticks over a span 0 to 25: the windows are
                // [0,10], [10,20] and [20,25], after which the end is pushed to 35 and the loop
                // stops. When start and end are equal, the single window [s,s] is fetched once.
                while (endstarttime <= nextEndTime)
                {
                    // Each window is a separate DAL request, which bounds how many binary records
                    // are loaded at once.
                    BinaryRequest binaryPoolRequest = new BinaryRequest()
                    {
                        StartTime = new DateTime(nextStartTime),
                        EndTime = new DateTime(endstarttime),
                        FetchNominal = true,
                        FetchTolerance = false,
                        FetchMultiplier = false,
                        FetchNetworkTopology = true
                    };


                    /** add basic codes to be fetches from binary **/
                    if (fetchVrms[0])
                        binaryPoolRequest.AddParameter(BinaryParameter.Vrms_D);
                    // The flags decide which voltage channels are requested; a channel whose flag
                    // is false is never fetched.
                    if (fetchVrms[1])
                        binaryPoolRequest.AddParameter(BinaryParameter.Vrms_A);
                    if (fetchVrms[2])
                        binaryPoolRequest.AddParameter(BinaryParameter.Vrms_B);
                    if (fetchVrms[3])
                        binaryPoolRequest.AddParameter(BinaryParameter.Vrms_C);

                    // Current channels follow the same flags. Index 0 maps to Currms_neutral and
                    // index 4 to Crms_N, two different parameters.
                    if (fetchCrms[0])
                        binaryPoolRequest.AddParameter(BinaryParameter.Currms_neutral);
                    if (fetchCrms[1])
                        binaryPoolRequest.AddParameter(BinaryParameter.Crms_A);
                    if (fetchCrms[2])
                        binaryPoolRequest.AddParameter(BinaryParameter.Crms_B);
                    if (fetchCrms[3])
                        binaryPoolRequest.AddParameter(BinaryParameter.Crms_C);
                    if (fetchCrms[4])
                        binaryPoolRequest.AddParameter(BinaryParameter.Crms_N);

                    // Sample rate
                    binaryPoolRequest.AddParameter(BinaryParameter.Sampling_rate);

                    // The binary request travels alone in its package, so every item in the
                    // response belongs to this window.
                    DALRequestPackage binaryPackage = new DALRequestPackage();
                    binaryPackage.AddRequest(binaryPoolRequest);
                    Package response_binary_req = _DAL.RequestData(binaryPackage);

                    List<PQBinaryRecord> binaryModels = new List<PQBinaryRecord>();
                    // Only PQBinaryRecord items are kept; any other item type in the response is
                    // ignored.
                    for (int i = 0; i < response_binary_req.Items.Count; i++)
                    {
                        if (response_binary_req.Items[i] is PQBinaryRecord)
                            binaryModels.Add((PQBinaryRecord)response_binary_req.Items[i]);
                    }

                    // A new processor is created for each window, so state built up inside it
                    // covers only that window's records.
                    MathProcessor mathProc = new MathProcessor(_Logger, FENROBEX.Server.Common.FENROBEXGlobal.RequestProcessingScheduler, _Request.UserName);

                    for (int i = 0; i < binaryModels.Count; i++)
                    {
                        MathProcessorDataObject mathDataObject = null;
                        MathProcessorDataObject result_signal_wave = null;
                        PQBinaryRecord model = binaryModels[i];
                        // The record is uncompressed before its times and samples are read.
                        model.UnCompress(true);
                        long binRec_StartTime = model.StartTimeTicks;
                        long binRec_EndTime = model.EndTimeTicks;
                        // Each record's duration in seconds is added to the coverage, as the
                        // summary loop above added SumDuration values.
                        exsitingDurationInPercentFromRequestDrution += model.Duration.TotalSeconds;
                        // Any failure while building or computing is logged and rethrown as
                        // InvalidOperationException, which ends the whole method before any graph
                        // is added to the response.
                        try
                        {
                            /**
                             * Building data object for low speed computing
                             * **/
                            mathDataObject = new MathProcessorDataObject(statisticCodes
                                , model, false, false, statisticssteps);

                            // Only the last record of the window sets DoFlush, so the processor
                            // emits its buffered results once the window's final record has been
                            // written.
                            if (i == binaryModels.Count - 1)
                            { mathDataObject.DoFlush = true; }


                            mathDataObject.NumberOfSamplesForStatisticsWaveform = DEFAULT_NUMBER_OF_SAMPLES_FOR_STATISTICWAVE;
                            mathProc.Write(mathDataObject);
                            // Results are read right after each write, and each record's results
                            // are merged into sData below.
                            result_signal_wave = mathProc.Read(true);
                           



                        }
                        catch (Exception ex)
                        {
                            string Msg = "Error Calculating: " + ex.Message;
                            _Logger.Report(LogType.Error, Msg, SolsaVelLog.TagList(), _Request.UserName);
                            throw new InvalidOperationException(Msg, ex);
                        }



                        /**
                     * Process results from low speed computing
                     * **/
                        foreach (StatisticsCode code in statisticCodes)
                        {

                            // Only codes for which the processor produced a signal are merged;
                            // other codes keep what earlier passes stored.
                            if (result_signal_wave.IsComputedSignalExist(code))
                            {
                                IComputedSignal signal = result_signal_wave.GetComputedSignal(code);

                                if (signal is SummaryComputedSignal)
                                {
                                    SummaryComputedSignal ssignal = signal as SummaryComputedSignal;

                                    // Binary statistics are added onto the summary result when one
                                    // exists; a stored null is replaced, and a code seen for the
                                    // first time gets this statistic as its accumulator.
                                    if (sData.ContainsKey(code))
                                    {
                                        if (sData[code] != null)
                                        {
                                            sData[code].Add(ssignal.Statistic);
                                        }
                                        else
                                        {
                                            sData[code] = ssignal.Statistic;
                                        }
                                    }
                                    else
                                        sData.Add(code, ssignal.Statistic);
                                }
                            }
                        }

                    }

                    // The next window starts exactly where this one ended, so consecutive windows
                    // share their boundary tick.
                    nextStartTime = endstarttime;
                    // When the window end reaches the span end, it is pushed past the end so the
                    // loop terminates. Otherwise it advances by one window. That advance is
                    // clamped to the span end.
                    if (endstarttime == nextEndTime)
                        endstarttime += TIME_FOR_BINARY_RECORDE_TO_POOL_FROM_DB;
                    else if (endstarttime > nextEndTime)
                        endstarttime = nextEndTime;
                    else 
                        endstarttime = Math.Min(endstarttime + TIME_FOR_BINARY_RECORDE_TO_POOL_FROM_DB, nextEndTime);
                }

                // The trailing pass covers the time from the end of the last stored summary
                // interval up to the request end.
                if (addlatestHour == true)
                {
                    // HResult is known to hold a first value here, because the branch that found
                    // it empty or null also cleared this flag.
                    nextStartTime = HResult.Values.First().EndTime.Last();
                    nextEndTime = (long)_Request.EndTime.Ticks;

                    // Windows are sized and clamped exactly as in the leading pass.
                    endstarttime = nextStartTime + TIME_FOR_BINARY_RECORDE_TO_POOL_FROM_DB;
                    if (endstarttime > nextEndTime)
                        endstarttime = nextEndTime;

                    // Same window walk as the leading pass: each iteration fetches one window,
                    // computes per record and merges into sData.
                    while (endstarttime <= nextEndTime)
                    {
                        // Same request shape and channel flags as the leading pass, so both spans
                        // deliver identical parameters to the processor.
                        BinaryRequest binaryPoolRequest = new BinaryRequest()
                        {
                            StartTime = new DateTime(nextStartTime),
                            EndTime = new DateTime(endstarttime),
                            FetchNominal = true,
                            FetchTolerance = false,
                            FetchMultiplier = false,
                            FetchNetworkTopology = true
                        };

                        /** add basic codes to be fetches from binary **/
                        if (fetchVrms[0])
                            binaryPoolRequest.AddParameter(BinaryParameter.Vrms_D);
                        if (fetchVrms[1])
                            binaryPoolRequest.AddParameter(BinaryParameter.Vrms_A);
                        if (fetchVrms[2])
                            binaryPoolRequest.AddParameter(BinaryParameter.Vrms_B);
                        if (fetchVrms[3])
                            binaryPoolRequest.AddParameter(BinaryParameter.Vrms_C);

                        if (fetchCrms[0])
                            binaryPoolRequest.AddParameter(BinaryParameter.Currms_neutral);
                        if (fetchCrms[1])
                            binaryPoolRequest.AddParameter(BinaryParameter.Crms_A);
                        if (fetchCrms[2])
                            binaryPoolRequest.AddParameter(BinaryParameter.Crms_B);
                        if (fetchCrms[3])
                            binaryPoolRequest.AddParameter(BinaryParameter.Crms_C);
                        if (fetchCrms[4])
                            binaryPoolRequest.AddParameter(BinaryParameter.Crms_N);

                        // Sample rate
                        binaryPoolRequest.AddParameter(BinaryParameter.Sampling_rate);

                        DALRequestPackage binaryPackage = new DALRequestPackage();
                        binaryPackage.AddRequest(binaryPoolRequest);
                        // One package per window, as in the leading pass.
                        Package response_binary_req = _DAL.RequestData(binaryPackage);

                        // Non-binary items in the response are dropped, as in the leading pass.
                        List<PQBinaryRecord> binaryModels = new List<PQBinaryRecord>();
                        for (int i = 0; i < response_binary_req.Items.Count; i++)
                        {
                            if (response_binary_req.Items[i] is PQBinaryRecord)
                                binaryModels.Add((PQBinaryRecord)response_binary_req.Items[i]);
                        }

                        // A fresh processor per window again limits buffered state to one window's
                        // records.
                        MathProcessor mathProc = new MathProcessor(_Logger, FENROBEX.Server.Common.FENROBEXGlobal.RequestProcessingScheduler, _Request.UserName);

                        for (int i = 0; i < binaryModels.Count; i++)
                        {
                            MathProcessorDataObject mathDataObject = null;
                            MathProcessorDataObject result_signal_wave = null;
                            PQBinaryRecord model = binaryModels[i];
                            // Uncompress before reading the record's times and duration.
                            model.UnCompress(true);
                            long binRec_StartTime = model.StartTimeTicks;
                            long binRec_EndTime = model.EndTimeTicks;
                            // Trailing records add their seconds to the same running coverage
                            // total as the leading ones.
                            exsitingDurationInPercentFromRequestDrution += model.Duration.TotalSeconds;
                            // A failure here is logged and rethrown, aborting the whole method
                            // just as in the leading pass.
                            try
                            {
                                /**
                                 * Building data object for low speed computing
                                 * **/
                                mathDataObject = new MathProcessorDataObject(statisticCodes
                                    , model, false, false, statisticssteps);

                                // The flush flag again marks the last record of the window.
                                if (i == binaryModels.Count - 1)
                                { mathDataObject.DoFlush = true; }


                                mathDataObject.NumberOfSamplesForStatisticsWaveform = DEFAULT_NUMBER_OF_SAMPLES_FOR_STATISTICWAVE;
                                mathProc.Write(mathDataObject);
                                // Read right after write, so each record's output is merged before
                                // the next record is handled.
                                result_signal_wave = mathProc.Read(true);





                            }
                            catch (Exception ex)
                            {
                                string Msg = "Error Calculating: " + ex.Message;
                                _Logger.Report(LogType.Error, Msg, SolsaVelLog.TagList(), _Request.UserName);
                                throw new InvalidOperationException(Msg, ex);
                            }



                            /**
                         * Process results from low speed computing
                         * **/
                            foreach (StatisticsCode code in statisticCodes)
                            {

                                // Only statistics the processor actually produced for a code are
                                // merged.
                                if (result_signal_wave.IsComputedSignalExist(code))
                                {
                                    IComputedSignal signal = result_signal_wave.GetComputedSignal(code);

                                    if (signal is SummaryComputedSignal)
                                    {
                                        SummaryComputedSignal ssignal = signal as SummaryComputedSignal;

                                        // Here an existing key is added to directly, without the
                                        // null check used in the leading pass.
                                        if (sData.ContainsKey(code))
                                        {
                                            sData[code].Add(ssignal.Statistic);
                                        }
                                        else
                                            sData.Add(code, ssignal.Statistic);
                                    }
                                }
                            }

                        }

                        // Advances the window; the comment on the leading pass's identical steps
                        // describes the three cases.
                        nextStartTime = endstarttime;
                        if (endstarttime == nextEndTime)
                            endstarttime += TIME_FOR_BINARY_RECORDE_TO_POOL_FROM_DB;
                        else if (endstarttime > nextEndTime)
                            endstarttime = nextEndTime;
                        else
                            endstarttime = Math.Min(endstarttime + TIME_FOR_BINARY_RECORDE_TO_POOL_FROM_DB, nextEndTime);
                    }
                }

                
            }
            }


            watch.Stop();
            // Records the fetch time; Reset and Start then make the next measurement cover only
            // graph building.
            _ComposingStatistics.Add("ParameterGraphsFetchingDurationSummary", watch.Elapsed.TotalMilliseconds + "ms");
            watch.Reset();
            watch.Start();
            // Only codes that received data from the summary or a binary pass produce a graph; the
            // rest are silently left out.
            foreach (ParameterCode code in statisticCodes)
            {
                if (sData.ContainsKey(code))
                {
                    // The cast holds because the code set was filtered to StatisticsCode at the
                    // start.
                    StatisticGraph stat = new StatisticGraph((StatisticsCode)code);
                    StatisticData data = sData[code];
                    
                    // The graph takes the step setting, units, total duration and data map from
                    // the merged statistic for this code.
                    stat.StatisticsValueStepEnum = data.StatisticsValueStepEnum;
                    stat.RowUnits = data.RowUnits;
                    stat.ColumnUnits = data.ColumnUnits;
                    stat.SumDuration = data.SumDuration;
                    stat.DataMap = data.DataMap;
                    // Coverage is the running total divided by the request's length in seconds,
                    // times 100; for example 1800 against a 3600-second request gives 50. It is
                    // one total computed after every pass, so all graphs get the same value.
                    stat.ExistingDurationInPercentFromRequestDuraion = exsitingDurationInPercentFromRequestDrution / (_Request.Duration.TotalSeconds) * 100;

                    // Every graph receives the same nominal record fetched together with the
                    // summary.
                    stat.NominalValues = nomianlResult;
                    

                    this._Response.AddGraph(stat);
                }
            }
            watch.Stop();
            // Records the time spent building graphs, separate from the fetch timing above.
            _ComposingStatistics.Add("ParameterGraphsComputationDurationSummary", watch.Elapsed.TotalMilliseconds + "ms");
            watch.Reset();
        }



        #endregion

    }
}
