/*
 * Builds response graphs for two kinds of requested codes: data-existence codes and flickering
 * codes. Each method reads its codes from _GraphCodeCollection, fetches data through _DAL, retimes
 * it with _Interpolator and adds Graph objects to _Response. Data-existence codes are split in
 * two: summary-based codes are retimed with the minimum rule, while for PowerQualityBinary codes
 * each binary record interval is stamped as 1 into one vector that all binary codes share.
 * Flickering codes drive a single PST request covering the union of wanted phases, and PLT vectors
 * are derived from those PST values by PST2PLT. Both methods call ComposeLinearTime before
 * _LinearStartTime and _LinearEndTime are used, and both log fetch and compute durations in
 * _ComposingStatistics.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Node.Common.Data.FromStorage;
using FENROBEX.Logger;
using FENROBEX.DAL.Request;
using FENROBEX.Node.DAL;
using FENROBEX.Node.DAL.Request;
using FENROBEX.Server.Common.RequestResponse.Node.Graph;
using System.Diagnostics;
using FENROBEX.Node.Common.Data;
using System.Linq;
using FENROBEX.Node.Common;

namespace FENROBEX.Node.DataComposers.GraphComposer
{
    public sealed partial class GraphComposerHandler
    {
        /// <summary>
        /// Produces one Avg vector per data-existence code. Codes outside the PowerQualityBinary
        /// group come from summary records, and codes in that group come from binary record
        /// intervals. Each early return leaves the method entirely, so a failed summary fetch also
        /// skips the binary branch further down.
        /// </summary>
        private void ComposeDataExistenceParametersGraph()
        {
            HashSet<VoltageCurrentCode> Codes = _GraphCodeCollection.GetCodes<VoltageCurrentCode>();
            // Only codes that are DataExistenceCode instances are kept, so other voltage/current
            // codes in the same collection are ignored here.
            Codes.RemoveWhere(p => (p is DataExistenceCode) == false);

            // The set is copied before filtering so that the two RemoveWhere calls split it into
            // disjoint halves: BinaryCodes keeps the PowerQualityBinary codes and Codes keeps all
            // the others.
            HashSet<VoltageCurrentCode> BinaryCodes = new HashSet<VoltageCurrentCode>(Codes);
            BinaryCodes.RemoveWhere(p => p.Group != CodesGroup.PowerQualityBinary);
            Codes.RemoveWhere(p => p.Group == CodesGroup.PowerQualityBinary);

            if (Codes.Count == 0 && BinaryCodes.Count == 0)
            {
                return;
            }

            // Sets the linear time window that every _Interpolator call below maps data onto, so
            // it must run before either branch.
            ComposeLinearTime();

            // A single nominal request, taken at the request end time, is built once and added to
            // the DAL package of both branches.
            NominalRequest NominalReq = new NominalRequest();
            NominalReq.Time = _Request.EndTime.Ticks;
            NominalReq.AllNominals = true;

            if (Codes.Count > 0)
            {
                Stopwatch ST = new Stopwatch();
                ST.Start();

                DataExistenceReques Req = new DataExistenceReques();
                foreach (ParameterCode _Code in Codes)
                {
                    Req.AddCode(_Code);
                }

                Req.StartTime = _Request.StartTime;
                Req.EndTime = _Request.EndTime;
                // Summary4 resolution with Sum aggregation is what the DAL is asked to return for
                // each code, and the result is then reduced with the minimum retiming rule below.
                Req.OptimizeQuery = true;
                Req.Resolution = SummaryResolution.Summary4;
                Req.Aggregation = CodesAggregationType.Sum;

                DALRequestPackage DALReqPackage = new DALRequestPackage();

                DALReqPackage.AddRequest(Req);
                DALReqPackage.AddRequest(NominalReq);

                Package Pkg = _DAL.RequestData(DALReqPackage);
                // The two requests are expected back as two items in the order they were added:
                // index 0 holds the summary dictionary and index 1 holds the nominal record. Any
                // other count abandons the whole method.
                if (Pkg.Items.Count != 2)
                {
                    return;
                }

                Dictionary<ParameterCode, FENROBEX.Node.Common.Data.SummaryRecord> SummaryDic = Pkg.Items[0] as Dictionary<ParameterCode, FENROBEX.Node.Common.Data.SummaryRecord>;
                // An `as` cast is used, so NominalValues can be null, and that null is then
                // attached to every graph unchecked. Only the dictionary is checked for null.
                NominalRecord NominalValues = Pkg.Items[1] as NominalRecord;
                if (SummaryDic == null)
                {
                    return;
                }
                // An empty dictionary also returns from the method, not just from this branch, so
                // no binary graphs are produced either.
                if (SummaryDic.Count == 0)
                {
                    return;
                }

                // The fetch time recorded covers only the runs that get past the checks above, and
                // the stopwatch is restarted to time the retiming loop.
                ST.Stop();
                this._ComposingStatistics.Add("ParameterGraphsFetchingDurationDataExist", ST.Elapsed.TotalMilliseconds.ToString() + "ms");
                ST.Reset();
                ST.Start();

                foreach (ParameterCode p in Codes)
                {
                    Graph g = new Graph(p);
                    // A code with no summary record is logged and skipped, so no Graph is added
                    // for it. The response can therefore contain fewer graphs than requested
                    // codes.
                    if (SummaryDic.ContainsKey(p) == false)
                    {
                        this._Logger.Report(LogType.Error, "Data not found for " + p.ToString() + "_" + CodesAttribute.Avg.ToString(), SolsaVelLog.TagList(LogTag.DATA_WONT_RESIZE_TO_GRAPH_POINTS), _Request.UserName);
                        continue;
                    }
                    List<long> StartTimes = SummaryDic[p].StartTime;
                    List<long> EndTimes = SummaryDic[p].EndTime;
                    List<float> Values = SummaryDic[p].GetSummaryVector<float>();

                    // The Minimum rule is applied to the summary vector with its own start and end
                    // times, which maps the records onto the linear window from ComposeLinearTime.
                    List<float> RetimedData = _Interpolator.DataOfDifferentTimeVector(StartTimes, EndTimes, Values, _LinearStartTime, _LinearEndTime, Interpolator.ReTimingType.Minimum);

                    // Points that come back as float.MaxValue are written as 0. For example, a
                    // retimed list [3, MaxValue, 5] becomes [3, 0, 5].
                    for (int i = 0; i < RetimedData.Count; i++)
                    {
                        if (RetimedData[i] == float.MaxValue)
                        {
                            RetimedData[i] = 0f;
                        }
                    }

                    //BE PATIEN ONLY 'AverageValue' WILL COME AT A TIME DESPITE THE LOOP
                    g.AddVector<float>(CodesAttribute.Avg.ToString(), RetimedData);
                    // The same nominal record from this fetch is shared by every summary graph.
                    g.NominalValues = NominalValues;
                    _Response.AddGraph(g);
                }

                ST.Stop();
                this._ComposingStatistics.Add("ParameterGraphsComputationDurationSummaryDataExist", ST.Elapsed.TotalMilliseconds.ToString() + "ms");
                ST.Reset();

            }

            #region Binary
            // Binary codes are not fetched one by one. A single VoltageRMS binary request supplies
            // the time intervals, and the resulting vector is reused for every code in
            // BinaryCodes.
            if (BinaryCodes.Count > 0)
            {
                Stopwatch ST = new Stopwatch();
                ST.Start();

                GraphBuilder Builder = new GraphBuilder();
                NominalRecord NominalValues = null;

                // Nominal, network topology and factor data are requested along with the binary
                // records, while tolerance and multiplier data are not.
                FENROBEX.Node.DAL.Request.BinaryRequest Req = new BinaryRequest()
                {
                    StartTime = _Request.StartTime,
                    EndTime = _Request.EndTime,
                    FetchNominal = true,
                    FetchTolerance = false,
                    FetchMultiplier = false,
                    FetchNetworkTopology = true,
                    FetchFactor = true
                };

                Req.AddParameter(Server.Common.Data.Enums.BinaryParameter.VoltageRMS);

                DALRequestPackage DALPkg = new DALRequestPackage();
                DALPkg.AddRequest(Req);
                DALPkg.AddRequest(NominalReq);

                // Unlike the summary branch, this branch does not require a fixed item count or
                // order. Items are sorted by type in the loop below.
                Package Pkg = _DAL.RequestData(DALPkg);

                // An empty package ends the method before any binary graph is added.
                if (Pkg.Items.Count == 0)
                {
                    return;
                }

                List<FENROBEX.Node.Common.Data.PQBinaryRecord> RecordsList = new List<Node.Common.Data.PQBinaryRecord>();

                for (int i = 0; i < Pkg.Items.Count; i++)
                {
                    if (Pkg.Items[i] is FENROBEX.Node.Common.Data.PQBinaryRecord)
                    {
                        RecordsList.Add((FENROBEX.Node.Common.Data.PQBinaryRecord)Pkg.Items[i]);
                    }
                    // If more than one NominalRecord arrives, the last one in item order wins. The
                    // value stays null if none arrives.
                    if (Pkg.Items[i] is NominalRecord)
                    {
                        NominalValues = Pkg.Items[i] as NominalRecord;
                    }
                }

                int Index = 0;
                // Every record is accumulated into the graph of this first code only. The final
                // vector is then copied to the other binary codes by reference in the SetGraph
                // loop below.
                VoltageCurrentCode Code = BinaryCodes.First();

                for (; Index < RecordsList.Count; Index++)
                {
                    List<float> Samples = null;

                    // The graph stored by the previous iteration is read back and used as the base
                    // for this record, so the records build up one vector through the Maximum
                    // rule.
                    List<float> RetimedDataList = Builder.GetGraph(Code, CodesAttribute.Avg);
                    if (RetimedDataList == null)
                    {
                        // On the first record, the base is NumberOfPoints entries of
                        // float.MinValue. Any real value beats that under the Maximum rule, so
                        // untouched points stay recognisable.
                        RetimedDataList = new List<float>(this._Request.NumberOfPoints);

                        for (int j = 0; j < this._Request.NumberOfPoints; j++)
                        {
                            RetimedDataList.Add(float.MinValue);
                        }
                    }

                    // Each record becomes a single interval with value 1, from its StartTimeTicks
                    // to its EndTimeTicks, so the vector marks which points have binary data.
                    List<long> ST_TimeStamps = new List<long>();
                    List<long> ET_TimeStamps = new List<long>();
                    List<float> Values = new List<float>();
                    ST_TimeStamps.Add(RecordsList[Index].StartTimeTicks);
                    ET_TimeStamps.Add(RecordsList[Index].EndTimeTicks);
                    Values.Add(1);

                    // The overload taking RetimedDataList merges this interval into the existing
                    // vector with the Maximum rule. A point already set to 1 by an earlier record
                    // stays 1.
                    Samples = _Interpolator.DataOfDifferentTimeVector(ST_TimeStamps, ET_TimeStamps, Values, _LinearStartTime, _LinearEndTime, RetimedDataList, Interpolator.ReTimingType.Maximum);

                    Builder.SetGraph(Code, CodesAttribute.Avg, Samples);
                }

                // After the loop, points never covered by a record still hold float.MinValue and
                // are turned into 0. For example, with four points and one record covering the
                // middle two, [MinValue, 1, 1, MinValue] becomes [0, 1, 1, 0].
                List<float> ComputedSamples = Builder.GetGraph(Code, CodesAttribute.Avg);
                if (ComputedSamples != null && ComputedSamples.Count > 0)
                {
                    for (int i = 0; i < ComputedSamples.Count; i++)
                    {
                        if (ComputedSamples[i] == float.MinValue)
                        {
                            ComputedSamples[i] = 0f;
                        }
                    }
                }
                else
                {
                    // No records means no graph was stored, so a fresh list of NumberOfPoints
                    // zeros stands in. A non-null but empty list gets the zeros appended instead.
                    if (ComputedSamples == null)
                    {
                        ComputedSamples = new List<float>(this._Request.NumberOfPoints);
                    }
                    for (int i = 0; i < this._Request.NumberOfPoints; i++)
                    {
                        ComputedSamples.Add((float)0);
                    }
                }

                // The same ComputedSamples list is handed to SetGraph for each binary code,
                // including the first code, whose earlier entry this overwrites.
                foreach (VoltageCurrentCode BinaryCode in BinaryCodes)
                {
                    Builder.SetGraph(BinaryCode, CodesAttribute.Avg, ComputedSamples);
                }

                // Every signal held by the builder becomes one Graph, with a vector per attribute
                // and the nominal values found in the package.
                List<SingleVectorGraphSignal> Signals = Builder.GetGraphsList();
                Signals.ForEach(Signal =>
                {
                    ParameterCode SigCode = Signal.GraphCode;
                    Graph g = new Graph(SigCode);
                    foreach (CodesAttribute Attrib in Signal.GetAttributes())
                    {
                        g.AddVector<float>(Attrib.ToString(), Signal[Attrib]);
                    }

                    g.NominalValues = NominalValues;
                    _Response.AddGraph(g);
                });
                #endregion
            }
        }

        /// <summary>
        /// Builds Min, Max or Avg vectors for each requested PST or PLT flickering code, using one
        /// DAL request for PST values over the union of the wanted phases. Codes that share a
        /// parameter are grouped into one Graph, so each Graph can carry several attribute vectors.
        /// </summary>
        private void ComposeFlickeringGraphs()
        {
            HashSet<FlickeringCode> Codes = this._GraphCodeCollection.GetCodes<FlickeringCode>();

            if (Codes.Count == 0)
            {
                return;
            }

            // Twelve flags record which group/phase pairs are wanted: six phases for PST and six
            // for PLT. They decide both the request phases and the width of the time padding.
            bool PST_WantedA = false;
            bool PST_WantedB = false;
            bool PST_WantedC = false;
            bool PST_WantedAB = false;
            bool PST_WantedBC = false;
            bool PST_WantedCA = false;
            bool PLT_WantedA = false;
            bool PLT_WantedB = false;
            bool PLT_WantedC = false;
            bool PLT_WantedAB = false;
            bool PLT_WantedBC = false;
            bool PLT_WantedCA = false;

            #region prepare request
            // Each code must belong to Flickering_PST or Flickering_PLT and carry one of the six
            // listed phases. Any other phase throws InvalidCastException, and any other group
            // throws NotSupportedException, before any data is requested.
            foreach (FlickeringCode Code in Codes)
            {
                if (Code.Group == CodesGroup.Flickering_PST)
                {
                    switch (Code.Phase)
                    {
                        case CodesPhase.L1:
                            PST_WantedA = true;
                            break;
                        case CodesPhase.L2:
                            PST_WantedB = true;
                            break;
                        case CodesPhase.L3:
                            PST_WantedC = true;
                            break;
                        case CodesPhase.L12:
                            PST_WantedAB = true;
                            break;
                        case CodesPhase.L23:
                            PST_WantedBC = true;
                            break;
                        case CodesPhase.L31:
                            PST_WantedCA = true;
                            break;
                        default:
                            throw new InvalidCastException("Not Valid Phase " + Code.Phase.ToString());
                    }
                    continue;
                }
                if (Code.Group == CodesGroup.Flickering_PLT)
                {
                    switch (Code.Phase)
                    {
                        case CodesPhase.L1:
                            PLT_WantedA = true;
                            break;
                        case CodesPhase.L2:
                            PLT_WantedB = true;
                            break;
                        case CodesPhase.L3:
                            PLT_WantedC = true;
                            break;
                        case CodesPhase.L12:
                            PLT_WantedAB = true;
                            break;
                        case CodesPhase.L23:
                            PLT_WantedBC = true;
                            break;
                        case CodesPhase.L31:
                            PLT_WantedCA = true;
                            break;
                        default:
                            throw new InvalidCastException("Not Valid Phase " + Code.Phase.ToString());
                    }
                    continue;
                }
                throw new NotSupportedException("Flickering code " + Code.CodeName + " not supported");
            }

            if (!PST_WantedA && !PST_WantedB && !PST_WantedC && !PST_WantedAB && !PST_WantedBC && !PST_WantedCA &&
                !PLT_WantedA && !PLT_WantedB && !PLT_WantedC && !PLT_WantedAB && !PLT_WantedBC && !PLT_WantedCA)
            {
                return;
            }
            #endregion prepare request
            // The fetch time recorded below includes the padding and phase setup as well as the
            // DAL call.
            Stopwatch ST = new Stopwatch();
            ST.Start();

            //To eliminate the boundary problem.
            TimeSpan AdditionalStartRange = TimeSpan.Zero;
            // The window is widened by 10 minutes after the end in both cases. The start is
            // widened by 2h20m when any PLT is wanted, which is 12 more ten-minute intervals than
            // the 20 minutes used for PST only, so values near the window start have earlier PST
            // samples behind them.
            TimeSpan AdditionalEndRange = TimeSpan.Zero;
            if (PLT_WantedA || PLT_WantedB || PLT_WantedC || PLT_WantedAB || PLT_WantedBC || PLT_WantedCA)
            {
                AdditionalStartRange = new TimeSpan(2, 20, 0);
                AdditionalEndRange = new TimeSpan(0, 10, 0);
            }
            else
            {
                AdditionalStartRange = new TimeSpan(0, 20, 0);
                AdditionalEndRange = new TimeSpan(0, 10, 0);
            }

            FlickeringRequest Req = new FlickeringRequest();
            // Subtracting from a DateTime near its minimum throws ArgumentOutOfRangeException. In
            // that case the unpadded start is used, and the end is handled the same way below.
            try
            {
                Req.StartTime = _Request.StartTime - AdditionalStartRange;
            }
            catch (ArgumentOutOfRangeException)
            {
                Req.StartTime = _Request.StartTime;
            }
            try
            {
                Req.EndTime = _Request.EndTime + AdditionalEndRange;
            }
            catch (ArgumentOutOfRangeException)
            {
                Req.EndTime = _Request.EndTime;
            }


            // Only PST is requested, even for PLT codes, because PLT vectors are computed locally
            // from these PST values by PST2PLT.
            Req.FlickeringType = Server.Common.Data.Enums.FlickeringType.PST;

            // A phase is added once if either PST or PLT wants it, in the fixed order L1, L2, L3,
            // L12, L23, L31. For example, PST on L1 and PLT on L1 and L23 give [L1, L23].
            List<CodesPhase> Phases = new List<CodesPhase>();

            if (PST_WantedA || PLT_WantedA)
            {
                Phases.Add(CodesPhase.L1);
            }

            if (PST_WantedB || PLT_WantedB)
            {
                Phases.Add(CodesPhase.L2);
            }

            if (PST_WantedC || PLT_WantedC)
            {
                Phases.Add(CodesPhase.L3);
            }

            if (PST_WantedAB || PLT_WantedAB)
            {
                Phases.Add(CodesPhase.L12);
            }

            if (PST_WantedBC || PLT_WantedBC)
            {
                Phases.Add(CodesPhase.L23);
            }

            if (PST_WantedCA || PLT_WantedCA)
            {
                Phases.Add(CodesPhase.L31);
            }

            Req.Phases = Phases.ToArray();

            DALRequestPackage DALPkg = new DALRequestPackage();
            DALPkg.AddRequest(Req);

            Package Pkg = _DAL.RequestData(DALPkg);

            // An empty package returns without adding graphs. Otherwise the first item is cast
            // directly, so an item of another type throws InvalidCastException.
            if (Pkg.Items.Count == 0)
            {
                return;
            }
            FlickeringRecord FliRecord = (FlickeringRecord)Pkg.Items[0];

            ST.Stop();
            this._ComposingStatistics.Add("ParameterGraphsFetchingDurationFlickering", ST.Elapsed.TotalMilliseconds.ToString() + "ms");
            ST.Reset();
            ST.Start();

            // Unlike the data-existence method, the linear window is set only after the fetch, but
            // it still comes before any retiming.
            ComposeLinearTime();

            #region Prepare Data
            TimeSpan _10Minute = new TimeSpan(0, 10, 0);
            TimeSpan _10Second = new TimeSpan(0, 0, 10);

            List<long> StartTimes;
            List<long> EndTimes;
            // The interval start and end lists are built once from FliRecord.Time with a
            // ten-minute duration and a ten-second argument. Every phase and attribute below
            // reuses them.
            EndTimeStampAndConstantDuration2FromAndTo(FliRecord.Time, _10Minute, _10Second, out StartTimes, out EndTimes);

            // Graphs are keyed by the value GetParameterForAllAttributes returns, so codes mapping
            // to the same key add their attribute vectors to one Graph. That Graph is constructed
            // from whichever such code the HashSet yields first.
            Dictionary<ParameterCode, Graph> GraphDic = new Dictionary<ParameterCode, Graph>();

            foreach (FlickeringCode Code in Codes)
            {
                ParameterCode CodeWithoutPhases = Server.Common.Data.Codes.CodeFactory.GetParameterForAllAttributes(Code);
                CodesPhase Phase = Code.Phase;
                CodesAttribute Attribute = Code.ParameterAttribute;

                Graph g = null;
                if (!GraphDic.ContainsKey(CodeWithoutPhases))
                {
                    g = new Graph(Code);
                    GraphDic.Add(CodeWithoutPhases, g);
                }
                else
                {
                    g = GraphDic[CodeWithoutPhases];
                }


                // When the record has data for this phase, every path through the block ends in
                // continue or a throw. The NaN fill after the block therefore runs only for phases
                // missing from the record.
                if (FliRecord.IsPhaseExist(Phase))
                {
                    //Original values
                    List<float> Values = FliRecord.GetValues(Phase);

                    if (Code.Group == CodesGroup.Flickering_PST)
                    {
                        // The attribute picks the retiming rule: Minimum for Min, Maximum for Max
                        // and AverageArithmetic for Avg. The result is then resampled to
                        // _LinearTimeSamples and stored under the attribute's name.
                        switch (Attribute)
                        {
                            case CodesAttribute.Min:
                                {
                                    List<float> RetimedData = this._Interpolator.DataOfDifferentTimeVector(
                                        StartTimes, EndTimes, Values,
                                        _LinearStartTime, _LinearEndTime,
                                        Interpolator.ReTimingType.Minimum);
                                    List<float> SampleData = Interpolator.ReSample(RetimedData, _LinearStartTime, _LinearEndTime, this._LinearTimeSamples);
                                    g.AddVector<float>(CodesAttribute.Min.ToString(), SampleData);
                                }
                                break;
                            case CodesAttribute.Max:
                                {
                                    List<float> RetimedData = this._Interpolator.DataOfDifferentTimeVector(
                                        StartTimes, EndTimes, Values,
                                        _LinearStartTime, _LinearEndTime,
                                        Interpolator.ReTimingType.Maximum);
                                    List<float> SampleData = Interpolator.ReSample(RetimedData, _LinearStartTime, _LinearEndTime, this._LinearTimeSamples);
                                    g.AddVector<float>(CodesAttribute.Max.ToString(), SampleData);
                                }
                                break;
                            case CodesAttribute.Avg:
                                {
                                    List<float> RetimedData = this._Interpolator.DataOfDifferentTimeVector(
                                        StartTimes, EndTimes, Values,
                                        _LinearStartTime, _LinearEndTime,
                                        Interpolator.ReTimingType.AverageArithmetic);
                                    List<float> SampleData = Interpolator.ReSample(RetimedData, _LinearStartTime, _LinearEndTime, this._LinearTimeSamples);
                                    g.AddVector<float>(CodesAttribute.Avg.ToString(), SampleData);
                                }
                                break;
                            default:
                                throw new NotSupportedException("Not supported attribute.");
                        }
                        continue;
                    }

                    if (Code.Group == CodesGroup.Flickering_PLT)
                    {
                        // PLT values are derived from the PST values with
                        // MAX_GAP_FOR_PLT_FLICKERING as the gap limit. They keep the same
                        // StartTimes and EndTimes, so the retiming below matches the PST case
                        // apart from the input values.
                        List<float> PLTValues = PST2PLT(StartTimes, EndTimes, Values, this.MAX_GAP_FOR_PLT_FLICKERING);
                        switch (Attribute)
                        {
                            case CodesAttribute.Min:
                                {
                                    List<float> RetimedData = this._Interpolator.DataOfDifferentTimeVector(
                                        StartTimes, EndTimes, PLTValues,
                                        _LinearStartTime, _LinearEndTime,
                                        Interpolator.ReTimingType.Minimum);
                                    List<float> SampleData = Interpolator.ReSample(RetimedData, _LinearStartTime, _LinearEndTime, this._LinearTimeSamples);
                                    g.AddVector<float>(CodesAttribute.Min.ToString(), SampleData);
                                }
                                break;
                            case CodesAttribute.Max:
                                {
                                    List<float> RetimedData = this._Interpolator.DataOfDifferentTimeVector(
                                        StartTimes, EndTimes, PLTValues,
                                        _LinearStartTime, _LinearEndTime,
                                        Interpolator.ReTimingType.Maximum);
                                    List<float> SampleData = Interpolator.ReSample(RetimedData, _LinearStartTime, _LinearEndTime, this._LinearTimeSamples);
                                    g.AddVector<float>(CodesAttribute.Max.ToString(), SampleData);
                                }
                                break;
                            case CodesAttribute.Avg:
                                {
                                    List<float> RetimedData = this._Interpolator.DataOfDifferentTimeVector(
                                        StartTimes, EndTimes, PLTValues,
                                        _LinearStartTime, _LinearEndTime,
                                        Interpolator.ReTimingType.AverageArithmetic);
                                    List<float> SampleData = Interpolator.ReSample(RetimedData, _LinearStartTime, _LinearEndTime, this._LinearTimeSamples);
                                    g.AddVector<float>(CodesAttribute.Avg.ToString(), SampleData);
                                }
                                break;
                            default:
                                throw new NotSupportedException("Not supported attribute.");
                        }
                        continue;
                    }
                    throw new NotSupportedException("Flickering code " + Code.CodeName + " not supported");
                }

                // A phase absent from the record gets a placeholder of NaN entries, NumberOfPoints
                // long, under the code's attribute name, so the graph still carries that
                // attribute.
                List<float> Data = new List<float>(this._Request.NumberOfPoints);
                for (int i = 0; i < _Request.NumberOfPoints; i++)
                {
                    Data.Add(float.NaN);
                    g.AddVector<float>(Attribute.ToString(), Data);
                }


            }

            //Processed from GraphDic
            foreach (Graph g in GraphDic.Values)
            {
                // Graphs are added only after every code is processed, so each parameter appears
                // once in the response with all of its attribute vectors.
                this._Response.AddGraph(g);
            }
            #endregion Prepare Data

            // The computation time covers everything from ComposeLinearTime through adding the
            // graphs to the response.
            ST.Stop();
            this._ComposingStatistics.Add("ParameterGraphsComputationDurationFlickering", ST.Elapsed.TotalMilliseconds.ToString() + "ms");
            ST.Reset();
        }
    }
}
