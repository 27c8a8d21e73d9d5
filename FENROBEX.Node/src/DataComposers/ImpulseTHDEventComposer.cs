/*
 * Detects short voltage impulses on one node and returns them as rapid-voltage-change events.
 * GetImpulseEvents first calls DetectTHDDiffIntervals, which reads the node's topology and then
 * keeps re-querying THD Avg and Max samples, narrowing the window wherever Max exceeds Avg by more
 * than 3, until each suspect window is short enough. For every such window it fetches the raw and
 * the fundamental waveform, and GetWaveThreshold derives a threshold from the fundamental's peak.
 * CreateImpulses then finds where the wave leaves and re-enters the band around the fundamental,
 * interpolating crossing times with FindIntersactionPoint. All node traffic goes through
 * GetDataFromNode, the class keeps no state between calls, and all times are DateTime tick counts.
 */
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.Data.FromStorage;
using FENROBEX.Server.Common.RequestResponse;
using FENROBEX.Server.Common.RequestResponse.Node.Graph;
using FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup;
using FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Node.DataComposers
{
    public class ImpulseTHDEventComposer
    {
        #region consts

        /// <summary>
        /// The Max and Avg THD of one sample must differ by more than this for the sample to be
        /// treated as suspect.
        /// </summary>
        private const double MIN_THD_DIV_PERCANT = 3d;
        /// <summary>
        /// Upper bound on points per THD request; GetNumberOfPoints and GetNumberOfPointesForTenMin
        /// clamp their results to it.
        /// </summary>
        private const int MAX_NUMBER_OF_POINTS = 10000;
        /// <summary>
        /// Divisor in GetNumberOfPoints: one point is requested for each this many milliseconds of
        /// the window.
        /// </summary>
        private const long MIN_DURAION_BETWEEN_THD_POIMTS_IN_MS = 50L;
        /// <summary>
        /// Used as a tick count through TimeSpan.FromTicks: a widened suspect window narrower than
        /// 2,000,000 ticks (0.2 s) goes to the result, and a wider one is searched again.
        /// </summary>
        private const long MAX_DURATION_FOR_SUSPECT_IMPULS_IN_MS = 2000000L;
        /// <summary>
        /// Added to the start crossing's tick value in FindIndexInArray; 50,000 ticks is 5 ms, and
        /// this bounds how far past the start an impulse's end is looked for.
        /// </summary>
        private const long MAX_DURATION_FOR_IMPULS_IN_MS = 50000L;
        /// <summary>
        /// Added before and after each suspect THD sample's tick range, so every window grows by
        /// 800,000 ticks in total.
        /// </summary>
        private const long DEFAULT_MARGIN_FOR_IMPULSE_REQUEST = 400000L;
        /// <summary>
        /// Points per waveform request for each suspect window.
        /// </summary>
        private const int NUMBER_OF_POINTS_FOR_WAVEFORM = 10000;
        /// <summary>
        /// The waveform threshold is this percentage of the nominal value computed in
        /// GetWaveThreshold.
        /// </summary>
        private const float WAVEFORM_IMPULSE_THRESHOLD_PRECENT = 10f;

        #endregion

        #region publicMethods

        /*
         *The funciton input is a time out interval for specipic node.
         *At first we as thd numbers for all the time vectors to find attracive intervals for us.
         *The attracive iterval is when the max thd differs from the avg thd by more than a limit - currently 3
         *After the find attrahive intervals we need to find when the exect impulse happened and so on
         *
         */

        public static EventRecord GetImpulseEvents(FENROBEXNode Node, long StartTime, long EndTime)
        {
            // An empty record is returned when no THD sample is suspect.
            EventRecord result = new EventRecord();
            List<WaveArea> impulse = new List<WaveArea>();

            // Holds one entry per THD phase of the node's topology, and a phase may carry no
            // windows.
            ICollection<InvestigateArea> thdTimeOut = DetectTHDDiffIntervals(Node, StartTime, EndTime);

            foreach (var item in thdTimeOut)
            {
                // These are the area's live lists, and index i of both lists forms one window.
                List<long> StartTimeList = item.StartTime;
                List<long> EndTimeList = item.EndTime;
                String WaveCode = PhaseToWvaeCode(item.Phase);
                String WaveFundamentalCode = PhaseToWvaeFundamentalCode(item.Phase);

                // Order matters: the wave graph is read from Graphs[0] and the fundamental from
                // Graphs[1], matching the order the codes are added here.
                List<String> items = new List<String>();
                items.Add(WaveCode);
                items.Add(WaveFundamentalCode);

                for (int counter = 0; counter < StartTimeList.Count; counter++)
                {
                    // Window bounds are tick counts that DetectTHDDiffIntervals has already
                    // widened by the margin.
                    DateTime Start = new DateTime(StartTimeList[counter]);
                    DateTime End = new DateTime(EndTimeList[counter]);

                    GraphResponse waveData = GetDataFromNode(Node, Start, End, NUMBER_OF_POINTS_FOR_WAVEFORM, items);
                    Graph Wave = waveData.Graphs[0];
                    Graph WaveFundamental = waveData.Graphs[1];

                    #region Find Peaks
                    // The wave and fundamental Max series are compared index by index in
                    // CreateImpulses, so both are expected to have the same length and to share
                    // Wave.StartTimeVector.
                    List<float> Max = Wave.GetGraphData<float>("Max");
                    List<float> MaxFundamental = WaveFundamental.GetGraphData<float>("Max");

                    float impulseNominalVale;
                    float impulseThreshold;
                    // The threshold is computed per window from this window's fundamental, not
                    // from the node's configured nominal values.
                    GetWaveThreshold(MaxFundamental, out impulseNominalVale, out impulseThreshold);

                    // Impulses from all windows and phases are collected together before they are
                    // turned into events.
                    List<WaveArea> waveImpulse = CreateImpulses(Max, MaxFundamental, Wave.StartTimeVector, impulseNominalVale, impulseThreshold, item.Phase);
                    impulse.AddRange(waveImpulse);

                    #endregion
                }
            }

            foreach (WaveArea impulseArea in impulse)
            {
                // Each impulse becomes one event with a fixed code and severity; its start and end
                // are the interpolated crossing times, not sample times.
                PQEvent newEvent = new PQEvent();
                newEvent.Code = EventCode.RAPID_VOLTAGE_CHANGE;
                newEvent.Severity = 125;
                newEvent.StartTime = new DateTime(impulseArea.OutOfRangeStartTime);
                newEvent.EndTime = new DateTime(impulseArea.OutOfRangeEndTime);
                // Only L1, L2 and L3 map to a phase value, so an impulse on a line-to-line phase
                // from a delta or single topology throws ArgumentException here.
                newEvent.Phases = PhaseToByte(impulseArea.Phase);
                // Value holds the absolute deviation from the fundamental, and Deviation holds
                // that deviation divided by the nominal value, which is a fraction rather than a
                // percentage.
                newEvent.Value = impulseArea.MaxValue;
                newEvent.Deviation = impulseArea.Deviation;

                ((IDALEventRecord)result).AddEvent(newEvent);
            }
            return result;
        }

        #endregion



        #region privateMethods

        /// <summary>
        /// Returns, per THD phase, windows around the samples whose Max THD differs from their Avg
        /// THD by more than MIN_THD_DIV_PERCANT. Left holds windows still to be scanned and Result
        /// holds finished ones. Each pass re-requests every Left window at the finer resolution
        /// from GetNumberOfPoints, sends narrow suspect windows to Result and wide ones back to
        /// Left, and the loop ends once a pass adds nothing to Left.
        /// </summary>
        private static ICollection<InvestigateArea> DetectTHDDiffIntervals(FENROBEXNode Node, long StartTime, long EndTime)
        {
            Dictionary<CodesPhase, InvestigateArea> Result = new Dictionary<CodesPhase, InvestigateArea>();
            Dictionary<CodesPhase, InvestigateArea> Left = new Dictionary<CodesPhase, InvestigateArea>();

            // Wye is only a starting value; the node's reply overwrites it below.
            NetworkTopology topology = NetworkTopology.Wye;
            DateTime Start = new DateTime(StartTime);
            DateTime End = new DateTime(EndTime);
            // The limit is built with FromTicks, so the window widths below are compared as tick
            // counts.
            TimeSpan maxSuspectDuration = TimeSpan.FromTicks(MAX_DURATION_FOR_SUSPECT_IMPULS_IN_MS);
            List<string> TopologyParameters = new List<string>();
            TopologyParameters.Add("RMS_V1");

            string[] thdList;

            // Two points of RMS_V1 are fetched only to read the topology from the first graph's
            // nominal values.
            GraphResponse topologyResponse = GetDataFromNode(Node, Start, End, 2, TopologyParameters);
            topology = topologyResponse.Graphs[0].NominalValues.Topology;

            // The topology chooses which THD codes are investigated: three phase-to-neutral codes
            // for wye, three line-to-line codes for delta, and one code otherwise.
            switch (topology)
            {
                case NetworkTopology.NetworkTopologyUnknown:
                    thdList = new[] { "THD_V1"};
                    break;

                case NetworkTopology.SingleLN:
                    thdList = new[] { "THD_V12"};
                    break;

                case NetworkTopology.Delta:
                    thdList = new[] { "THD_V12", "THD_V23", "THD_V31"};
                    break;

                case NetworkTopology.Wye:
                    thdList = new[] { "THD_V1",  "THD_V2",  "THD_V3"};
                    break;

                default:
                    thdList = new[] { "THD_V1" };
                    break;
            }

            InvestigateArea tempArea;
            // Each phase starts with one Left window that spans the whole request and an empty
            // Result entry; every list has distinct codes, so Dictionary.Add meets no duplicate
            // key.
            foreach (string code in thdList)
            {
                CodesPhase phase = CodeToPhase(code);
                tempArea = new InvestigateArea(phase);
                tempArea.AddStartTimePoint(StartTime);
                tempArea.AddEndTimePoint(EndTime);
                Left.Add(phase, tempArea);

                tempArea = new InvestigateArea(phase);
                Result.Add(phase, tempArea);
            }

            // The loop runs until a pass moves no window back into Left.
            bool HasIntervale = true;
            while (HasIntervale)
            {
                HasIntervale = false;
                foreach (var phase in Left.Keys)
                {
                    // Phases whose windows were all resolved are skipped in later passes.
                    if (Left[phase].StartTime.Count > 0)
                    {
                        // Copies are taken because the area's lists are cleared next and then
                        // refilled, during this same pass, with the windows that are too wide;
                        // only the lists inside an entry change, not Left's keys, so enumerating
                        // Left.Keys carries on.
                        List<long> StartTimes = new List<long>(Left[phase].StartTime);
                        List<long> EndTimes = new List<long>(Left[phase].EndTime);
                        Left[phase].ClearTimeVectors();

                        for (int counterIntervale = 0; counterIntervale < StartTimes.Count; counterIntervale++)
                        {
                            DateTime start = new DateTime(StartTimes[counterIntervale]);
                            DateTime end = new DateTime(EndTimes[counterIntervale]);
                            List<string> itemsForRequest = new List<string>();
                            itemsForRequest.Add(PhaseToTHDCode(phase));
                            // Finer request: a 20 s window (200,000,000 ticks) gives 20,000 ms /
                            // 50 = 400 points, and longer windows are capped at 10,000 points.
                            int numberOfPoints = GetNumberOfPoints(StartTimes[counterIntervale], EndTimes[counterIntervale]);
                            GraphResponse Response = GetDataFromNode(Node, start, end, numberOfPoints, itemsForRequest);

                            // Every graph in the reply is scanned; Avg and Max are read with the
                            // same index, so they are expected to be equally long.
                            foreach (Graph tenMinGraph in Response.Graphs)
                            {
                                List<float> Av = tenMinGraph.GetGraphData<float>("Avg");
                                List<float> Max = tenMinGraph.GetGraphData<float>("Max");

                                for (int counterAv = 0; counterAv < Av.Count; counterAv++)
                                {
                                    long tempStart = 0;
                                    long tempEnd = 0;

                                    // Example: Max 7.5 and Avg 4.0 differ by 3.5, which is above
                                    // 3, so the sample is suspect; 6.0 against 4.0 is not.
                                    if (Math.Abs(Max[counterAv] - Av[counterAv]) > MIN_THD_DIV_PERCANT)
                                    {
                                        tempStart = tenMinGraph.StartTimeVector[counterAv];
                                        // The margin keeps the impulse inside the window when the
                                        // sample bounds are coarse.
                                        tempStart -= DEFAULT_MARGIN_FOR_IMPULSE_REQUEST;

                                        tempEnd = tenMinGraph.EndTimeVector[counterAv];
                                        tempEnd += DEFAULT_MARGIN_FOR_IMPULSE_REQUEST;

                                        // Example: a sample 1,000,000 ticks wide becomes 1,800,000
                                        // ticks with the margins, below 2,000,000, so it is
                                        // finished; one 1,500,000 wide becomes 2,300,000 and is
                                        // searched again in the next pass.
                                        if (TimeSpan.FromTicks(tempEnd - tempStart) < maxSuspectDuration)
                                        {
                                            Result[phase].AddStartTimePoint(tempStart);
                                            Result[phase].AddEndTimePoint(tempEnd);
                                        }
                                        else
                                        {
                                            Left[phase].AddStartTimePoint(tempStart);
                                            Left[phase].AddEndTimePoint(tempEnd);
                                            HasIntervale = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Result.Values also includes phases that got no windows, and their lists are empty.
            return Result.Values;
        }

        /*
         *The function get the number of points needed for a graph request and brings a result
         */

        private static GraphResponse GetDataFromNode(FENROBEXNode Node, DateTime StartTime, DateTime EndTime, int NumberOfPoints, List<String> Parameters)
        {
            // Sends one graph request for the given codes to this node and returns the first
            // response item as a GraphResponse. Time vectors are always requested because callers
            // read StartTimeVector and EndTimeVector. An empty reply throws, and a first item of
            // another type fails the cast.
            GraphRequest graphRequest = GetGraphsRequestFromNode(StartTime, EndTime, NumberOfPoints, Parameters, 0, true);

            RequestItem requestItem = new RequestItem();
            // The node's physical name routes the request item to this node.
            requestItem.TargetComponents.Add(Node.PhysicalName);
            requestItem.RequestData = graphRequest;

            FENROBEXRequest fenrobexRequest = new FENROBEXRequest();
            fenrobexRequest.RequestItems.Add(requestItem);

            FENROBEXResponse response = Node.FENROBEXRequest(fenrobexRequest);
            if (response.ResponseItems.Count == 0)
                throw new Exception("No ResponseItems returned");

            return (GraphResponse)response.ResponseItems[0].ResponseData;
        }

        private static GraphRequest GetGraphsRequestFromNode(DateTime StartTime, DateTime EndTime, int NumberOfPoints, List<String> Parameters, int EnergyEventTimeRange = 0, bool IsTimeVectorsNeeded = false)
        {
            // Builds a request with no compression and no statistics; the later assignment from
            // IsTimeVectorsNeeded decides whether time vectors are generated.
            GraphRequest result = new GraphRequest(Guid.Empty);
            result.StartTime = StartTime;
            result.EndTime = EndTime;
            result.NumberOfPoints = NumberOfPoints;
            result.GenerateTimeVector = true;
            result.GenerateStatistics = false;
            result.GenerateTimeVector = IsTimeVectorsNeeded;
            result.CompressionType = CompressionType.None;
            result.EnergyEventTimeRange = EnergyEventTimeRange;

            foreach (string param in Parameters)
            {
                // One code string can expand into several ParameterCode items with different
                // attributes; a string that yields none throws ArgumentException.
                List<ParameterCode> newCode = CodeFactory.GenerateNewCodeItem(param);
                if (newCode.Count == 0)
                    throw new ArgumentException("Ilegal code " + param);

                // Digital input and flickering codes keep only their Avg attribute.
                if (param.StartsWith("IO_DIGITALINPUT") || param.StartsWith("FLICKERING"))
                {
                    foreach (ParameterCode code in newCode)
                    {
                        if (code.ParameterAttribute == CodesAttribute.Avg)
                            result.CodesCollection.AddNewCode(code);
                    }
                    continue;
                }

                // Wave codes likewise keep only their Avg attribute.
                if (param.StartsWith("WAVE"))
                {
                    foreach (ParameterCode code in newCode)
                    {
                        if (code.ParameterAttribute == CodesAttribute.Avg)
                            result.CodesCollection.AddNewCode(code);
                    }
                    continue;
                }

                // All other codes keep every attribute they expand to.
                foreach (ParameterCode code in newCode)
                {
                    result.CodesCollection.AddNewCode(code);
                }
            }
            return result;
        }


        #region helper enums

        /*
         *Represented THD InvestigateCodes as a code for a phase
         */

        private static String PhaseToTHDCode(CodesPhase Phase)
        {
            // Inverse of CodeToPhase for THD codes; any phase other than the six listed throws
            // ArgumentException.
            switch (Phase)
            {
                case CodesPhase.L1: return "THD_V1";
                case CodesPhase.L12: return "THD_V12";
                case CodesPhase.L2: return "THD_V2";
                case CodesPhase.L23: return "THD_V23";
                case CodesPhase.L3: return "THD_V3";
                case CodesPhase.L31: return "THD_V31";
                default: throw new ArgumentException("Not Supporrted Exception");
            }
        }

        private static String PhaseToWvaeCode(CodesPhase Phase)
        {
            // Same phase mapping as PhaseToTHDCode, here for the raw waveform codes.
            switch (Phase)
            {
                case CodesPhase.L1: return "WAVE_V1";
                case CodesPhase.L12: return "WAVE_V12";
                case CodesPhase.L2: return "WAVE_V2";
                case CodesPhase.L23: return "WAVE_V23";
                case CodesPhase.L3: return "WAVE_V3";
                case CodesPhase.L31: return "WAVE_V31";
                default: throw new ArgumentException("Not Supporrted Exception");
            }
        }

        private static String PhaseToWvaeFundamentalCode(CodesPhase Phase)
        {
            // Same phase mapping, here for the fundamental waveform codes that are fetched next to
            // the raw wave.
            switch (Phase)
            {
                case CodesPhase.L1: return "WAVE_FUNDAMENTAL_V1";
                case CodesPhase.L12: return "WAVE_FUNDAMENTAL_V12";
                case CodesPhase.L2: return "WAVE_FUNDAMENTAL_V2";
                case CodesPhase.L23: return "WAVE_FUNDAMENTAL_V23";
                case CodesPhase.L3: return "WAVE_FUNDAMENTAL_V3";
                case CodesPhase.L31: return "WAVE_FUNDAMENTAL_V31";
                default: throw new ArgumentException("Not Supporrted Exception");
            }
        }

        /*
         *Changes a code into the phase it belongs to
         */

        private static CodesPhase CodeToPhase(string Code)
        {
            // Two-digit phases are tested first because "THD_V12" also contains "V1" and would
            // otherwise map to L1.
            if (Code.Contains("V12"))
                return CodesPhase.L12;

            if (Code.Contains("V23"))
                return CodesPhase.L23;

            if (Code.Contains("V31"))
                return CodesPhase.L31;

            if (Code.Contains("V1"))
                return CodesPhase.L1;

            if (Code.Contains("V2"))
                return CodesPhase.L2;

            if (Code.Contains("V3"))
                return CodesPhase.L3;

            // A code with no V-phase marker throws.
            throw new ArgumentException("Not Supported Phase");
        }


        #endregion


        /*
         *returns - in consensus the max number of points we can get from the node
         */

        private static int GetNumberOfPoints(long StartTime, long EndTime)
        {
            // Gives one point per 50 ms of the window, kept between 1 and MAX_NUMBER_OF_POINTS.
            // Examples: 300 ms gives 6 points, 10 ms gives 0 and is raised to 1, and 10 minutes
            // gives 12,000 and is capped at 10,000.
            int result = 0;
            // The integer cast truncates, so any partial 50 ms step is dropped.
            result = (int)(TimeSpan.FromTicks(EndTime - StartTime).TotalMilliseconds / MIN_DURAION_BETWEEN_THD_POIMTS_IN_MS);
            if (result > MAX_NUMBER_OF_POINTS)
            {
                return result = MAX_NUMBER_OF_POINTS;
            }
            else if (result == 0)
            {
                result = 1;
            }
            return result;
        }

        /*
         *Returns - A number closest to 10min interval - but lower
         */

        private static int GetNumberOfPointesForTenMin(long StartTime, long EndTime)
        {
            // Gives one point per whole ten minutes of the span, capped at MAX_NUMBER_OF_POINTS;
            // 35 minutes gives 3, and a span under ten minutes gives 0.
            TimeSpan fromTicks = TimeSpan.FromTicks(EndTime - StartTime);
            int result = (int)(fromTicks.TotalMilliseconds / TimeSpan.FromMinutes(10).TotalMilliseconds);
            if (result < MAX_NUMBER_OF_POINTS)
            {
                return result;
            }
            return MAX_NUMBER_OF_POINTS;
        }

        /*
         *Description:
         *Calculates the nominal values as any other places in the system.
         *Threshold value as - 10% of the 3 deviation of the fundamental
         */

        private static void GetWaveThreshold(List<float> WaveData, out float NominalVale, out float ThresholdValue)
        {
            // Starting from float.MinValue means an empty list leaves the peak at float.MinValue,
            // so both the nominal value and the threshold come out negative.
            float maxValue = float.MinValue;
            foreach (float value in WaveData)
            {
                float currentFloat = (float)value;
                float currentThreshold = Math.Abs(currentFloat);
                if (currentThreshold > maxValue)
                {
                    maxValue = currentThreshold;
                }
            }

            // Example: a fundamental peak of 565.7 gives a nominal value of 565.7 / √3 ≈ 326.6 and
            // a 10% threshold of about 32.66.
            maxValue = maxValue / (float)Math.Sqrt(3);
            NominalVale = maxValue;
            ThresholdValue = WAVEFORM_IMPULSE_THRESHOLD_PRECENT / 100f * NominalVale;
        }

        private static float GetNominalValue(Graph graph, CodesPhase phase)
        {
            // Maps a phase to the graph's configured nominal voltage; only L1, L2, L3 and LN are
            // handled, and other phases throw ArgumentException.
            switch (phase)
            {
                case CodesPhase.L1:
                    return graph.NominalValues.NominalV1;

                case CodesPhase.L2:
                    return graph.NominalValues.NominalV2;

                case CodesPhase.L3:
                    return graph.NominalValues.NominalV3;

                case CodesPhase.LN:
                    return graph.NominalValues.NominalVN;

                default:
                    throw new ArgumentException("Not Supported Phase : " + phase.ToString());
            }
        }

        /*
         *Returns a threshold over a fundamental wave form for suspect impulse
         */

        private void GetFundamentalWaveforms(List<float> WaveData, float ImpulseThreshold, out List<float> WaveAbove, out List<float> WaveUnder)
        {
            // Builds a constant band by shifting each fundamental sample up and down by
            // ImpulseThreshold; a sample of 300 with a threshold of 30 gives 330 and 270. Both
            // outputs have WaveData's length.
            WaveAbove = new List<float>(WaveData.Count);
            WaveUnder = new List<float>(WaveData.Count);

            for (int counter = 0; counter < WaveData.Count; counter++)
            {
                WaveAbove.Add(WaveData[counter] + ImpulseThreshold);
                WaveUnder.Add(WaveData[counter] - ImpulseThreshold);
            }
        }

        private static void GetWaveformsDiviations(List<float> WaveData, List<long> WaveTime, float ImpulseThreshold, out List<float> WaveAbove, out List<float> WaveUnder)
        {
            //assuming data length == WaveTime length
            WaveAbove = new List<float>(WaveData.Count);
            WaveUnder = new List<float>(WaveData.Count);
            // The envelope offset depends on the local slope as |cos(1/slope) · threshold|. The
            // first point uses only the forward slope, and indices 0 and 1 are read, so at least
            // two samples are needed. A flat segment gives slope 0, so 1/0 is infinity and
            // Math.Cos returns NaN.
            double incline = GetIncline(WaveTime[0], WaveData[0], WaveTime[1], WaveData[1]);
            double angel = 1 / incline;
            double offset = Math.Abs(Math.Cos(angel) * ImpulseThreshold);

            float newFloat = (float)WaveData[0] + (float)offset;
            float newFloatUnder = (float)WaveData[0] - (float)offset;
            WaveAbove.Add(newFloat);
            WaveUnder.Add(newFloatUnder);

            // Interior points use the mean of the slopes to the previous sample and to the next
            // sample.
            for (int counter = 1; counter < WaveData.Count - 1; counter++)
            {
                double inclineFromLastItem = GetIncline(WaveTime[counter - 1], WaveData[counter - 1], WaveTime[counter], WaveData[counter]);
                double inclineFromNextItem = GetIncline(WaveTime[counter], WaveData[counter], WaveTime[counter + 1], WaveData[counter + 1]);
                double incilneConsensus = (inclineFromLastItem + inclineFromNextItem) / 2;

                angel = 1 / incilneConsensus;
                offset = Math.Abs(Math.Cos(angel) * ImpulseThreshold);

                newFloat = (float)WaveData[counter] + (float)offset;
                newFloatUnder = (float)WaveData[counter] - (float)offset;
                WaveAbove.Add(newFloat);
                WaveUnder.Add(newFloatUnder);
            }

            int waveCount = WaveData.Count;
            // The last point uses only the backward slope, so both outputs end up with WaveData's
            // length.
            incline = GetIncline(WaveTime[waveCount - 2], WaveData[waveCount - 2], WaveTime[waveCount - 1], WaveData[waveCount - 1]);
            angel = 1 / incline;
            offset = Math.Abs(Math.Cos(angel) * ImpulseThreshold);

            newFloat = (float)WaveData[waveCount - 1] + (float)offset;
            newFloatUnder = (float)WaveData[waveCount - 1] - (float)offset;
            WaveAbove.Add(newFloat);
            WaveUnder.Add(newFloatUnder);
        }

        private static List<WaveArea> CreateImpulses(List<float> Wave, List<float> WaveFundamental, List<long> PointsTime, float ImpulseNominalValue, float ImpulseThreshold, CodesPhase Phase)
        {
            // Scans the wave for stretches where it leaves the band of ±ImpulseThreshold around
            // the fundamental, comparing magnitudes so that either polarity counts. For each
            // stretch it interpolates the leaving and re-entering times, finds the largest
            // deviation, and measures the times at a half-level between the crossings and the
            // peak. Each result, with a status, is stored in one WaveArea, and scanning resumes
            // after the stretch's last out-of-band sample.
            List<WaveArea> impulseAreas = new List<WaveArea>();

            for (int phasePoint = 0; phasePoint < Wave.Count; phasePoint++)
            {
                // Index 0 is skipped because the leaving crossing is interpolated from the
                // previous sample. Example: a wave of 420 against a fundamental of 380 deviates by
                // 40, which is above a threshold of 32.66, so an impulse starts here.
                if (Math.Abs(Math.Abs(Wave[phasePoint]) - Math.Abs(WaveFundamental[phasePoint])) > ImpulseThreshold && phasePoint > 0)
                {
                    // OutOfHalfDurationMax and InOfHalfDurationMax keep long.MaxValue when their
                    // half-level crossing is not found, and they are stored in the WaveArea that
                    // way.
                    long OutHalfFromInHalfTimeOut = long.MinValue;
                    float OutHalfFromInHalfFloatOut = float.MaxValue;
                    long InHalfFromOutHalfTimeOut = long.MaxValue;
                    float InHalfFromOutHalfFloatOut = float.MaxValue;
                    float deviation = float.MinValue;
                    float deviationPrecent = float.MaxValue;
                    long deviationTime = PointsTime[phasePoint];
                    int deviationPoint = 0;
                    long OutOfHalfDurationMax = long.MaxValue;
                    long InOfHalfDurationMax = long.MaxValue;

                    long timeAfter = PointsTime[phasePoint];
                    long timeBefore = PointsTime[phasePoint - 1];
                    float waveBefore = Wave[phasePoint - 1];
                    float waveAfter = Wave[phasePoint];
                    float thresholdAfter = float.NaN;
                    float thresholdBefore = float.NaN;
                    float thresholdOffset = 0f;
                    // The band side follows the sign of wave minus fundamental: above gives
                    // +threshold and below gives −threshold, and the same side is used for both
                    // crossings.
                    if (Wave[phasePoint] - WaveFundamental[phasePoint] > 0f)
                        thresholdOffset = ImpulseThreshold;
                    else
                        thresholdOffset = -ImpulseThreshold;

                    thresholdAfter = WaveFundamental[phasePoint] + thresholdOffset;
                    thresholdBefore = WaveFundamental[phasePoint - 1] + thresholdOffset;
                    ImpulseStatus status = ImpulseStatus.OK;

                    // The leaving time is where the segment from the previous sample to this one
                    // meets the band edge; the edge's value there becomes the starting value for
                    // the half-level.
                    FindIntersactionPoint(thresholdAfter, thresholdBefore, waveBefore, waveAfter, timeAfter, timeBefore,
                        out OutHalfFromInHalfTimeOut, out OutHalfFromInHalfFloatOut);

                    // Finds the first sample at or after the leaving time plus 50,000 ticks, or -1
                    // when the wave ends first.
                    int endPoint = FindIndexInArray(PointsTime, OutHalfFromInHalfTimeOut, phasePoint);
                    if (endPoint != -1)
                    {
                        // Walks back to the last sample that is still out of band, which marks the
                        // end of the stretch.
                        while (endPoint > phasePoint && Math.Abs(Math.Abs(Wave[endPoint]) - Math.Abs(WaveFundamental[endPoint])) < ImpulseThreshold)
                        {
                            endPoint--;
                        }
                        // Reaching phasePoint means no later out-of-band sample exists within the
                        // 5 ms window.
                        if (endPoint == phasePoint)
                            status = ImpulseStatus.BiggerThan5MS;
                    }
                    else
                    {
                        // No sample lies 5 ms past the start, so the impulse's end cannot be
                        // bounded.
                        status = ImpulseStatus.BiggerThan5MS;
                    }

                    // The end crossing is interpolated between endPoint and the sample after it,
                    // so endPoint + 1 has to be inside the wave.
                    // An impulse still open at the end of the wave cannot be closed in this span.
                    if (endPoint == -1 || endPoint + 1 >= PointsTime.Count || endPoint + 1 >= Wave.Count)
                        break;
                    // The re-entry time is where the band edge is crossed between the last
                    // out-of-band sample and the next sample.
                    timeAfter = PointsTime[endPoint + 1];
                    timeBefore = PointsTime[endPoint];
                    thresholdAfter = WaveFundamental[endPoint + 1] + thresholdOffset;
                    thresholdBefore = WaveFundamental[endPoint] + thresholdOffset;
                    waveBefore = Wave[endPoint];
                    waveAfter = Wave[endPoint + 1];
                    FindIntersactionPoint(thresholdAfter, thresholdBefore, waveBefore, waveAfter, timeAfter, timeBefore,
                        out InHalfFromOutHalfTimeOut, out InHalfFromOutHalfFloatOut);

                    // Finds the largest magnitude deviation over the stretch, with its time and
                    // index; deviationPrecent is that deviation over the nominal value, so 60 /
                    // 326.6 gives about 0.18.
                    for (int x = phasePoint; x <= endPoint; x++)
                    {
                        if (deviation < Math.Abs(Math.Abs(Wave[x]) - Math.Abs(WaveFundamental[x])))
                        {
                            deviation = Math.Abs(Math.Abs(Wave[x]) - Math.Abs(WaveFundamental[x]));
                            deviationPrecent = deviation / ImpulseNominalValue;
                            deviationTime = PointsTime[x];
                            deviationPoint = x;
                        }
                    }

                    //We find the half max between - in and out duration intersaction.
                    float maxValueAtTreeNodesSpan = Wave[deviationPoint];

                    float threeMax = float.NaN;
                    float outHalfTotal = Math.Abs(maxValueAtTreeNodesSpan) - Math.Abs(OutHalfFromInHalfFloatOut);
                    float inHalfTotal = Math.Abs(maxValueAtTreeNodesSpan) - Math.Abs(InHalfFromOutHalfFloatOut);
                    // The half-level lies half of the smaller rise beyond that crossing's value.
                    // Example: peak 400, leaving crossing 300, re-entry 320; the rises are 100 and
                    // 80, the smaller is 80, so the level is 320 + 40 = 360 for a positive
                    // impulse, and a negative impulse subtracts instead.
                    float think = Math.Min(outHalfTotal, inHalfTotal);
                    float maxSegment = think / 2;

                    if (thresholdOffset > 0)
                    {
                        // The comparison picks which crossing the smaller rise came from, and on a
                        // tie the leaving crossing is used.
                        if (think == outHalfTotal)
                            threeMax = OutHalfFromInHalfFloatOut + maxSegment;
                        else
                            threeMax = InHalfFromOutHalfFloatOut + maxSegment;
                    }
                    else
                    {
                        if (think == outHalfTotal)
                            threeMax = OutHalfFromInHalfFloatOut - maxSegment;
                        else
                            threeMax = InHalfFromOutHalfFloatOut - maxSegment;
                    }

                    double _3Max = threeMax;
                    int unponitedArray = phasePoint;

                    // Moves forward from the stretch start to the first pair of samples that
                    // straddle or touch the half-level, where the product of the differences is
                    // not positive.
                    while ((Wave[unponitedArray] - threeMax) * (Wave[unponitedArray + 1] - threeMax) > 0)
                    {
                        unponitedArray++;
                    }

                    // A straddling pair at the stretch's first sample counts as no half-level
                    // crossing on the rising side.
                    if (unponitedArray > phasePoint)
                    {
                        double positionIncline = GetIncline(PointsTime[unponitedArray], Wave[unponitedArray],
                            PointsTime[unponitedArray + 1], Wave[unponitedArray + 1]);
                        long incTemp = PointsTime[unponitedArray];
                        double waveVal = Wave[unponitedArray];
                        double arg2 = _3Max / positionIncline;
                        double arg3 = waveVal / positionIncline;
                        // Linear interpolation gives t = t0 + (level − wave)/slope, with the two
                        // quotients truncated to long separately. Example: t0 1,000, wave 340,
                        // slope 0.01 per tick and level 360 give 36,000 − 34,000 + 1,000 = 3,000.
                        OutOfHalfDurationMax = (long)arg2 - (long)arg3 + incTemp;
                    }
                    else
                    {
                        status = ImpulseStatus.NoHalfDuration;
                    }

                    // Runs the same search backward from the stretch's last out-of-band sample;
                    // endPoint + 1 exists because of the earlier break check.
                    int inHalfArray = endPoint;
                    while ((Wave[inHalfArray] - threeMax) * (Wave[inHalfArray + 1] - threeMax) > 0)
                    {
                        inHalfArray--;
                    }

                    // The falling crossing must lie after the rising pair, otherwise the half
                    // duration is not measured.
                    if (inHalfArray > unponitedArray + 1)
                    {
                        double positionIncline = GetIncline(PointsTime[inHalfArray], Wave[inHalfArray],
                            PointsTime[inHalfArray + 1], Wave[inHalfArray + 1]);
                        long incTemp = PointsTime[inHalfArray];
                        double waveVal = Wave[inHalfArray];
                        double arg2 = _3Max / positionIncline;
                        double arg3 = waveVal / positionIncline;
                        InOfHalfDurationMax = (long)arg2 - (long)arg3 + incTemp;
                    }
                    else
                    {
                        status = ImpulseStatus.NoHalfDuration;
                    }

                    // Half-level times that fall outside the leaving and re-entry window mark the
                    // result as NoHalfDuration.
                    if (OutOfHalfDurationMax < OutHalfFromInHalfTimeOut || InOfHalfDurationMax > InHalfFromOutHalfTimeOut)
                    {
                        status = ImpulseStatus.NoHalfDuration;
                    }

                    // The loop's increment then continues after the stretch, so samples inside it
                    // start no second impulse.
                    phasePoint = endPoint;
                    WaveArea waveArea = new WaveArea();

                    // The WaveArea is stored whatever its status, and GetImpulseEvents turns every
                    // WaveArea into an event without reading Status.
                    waveArea.OutOfRangeStartTime = OutHalfFromInHalfTimeOut;
                    waveArea.OutOfRangeEndTime = InHalfFromOutHalfTimeOut;
                    waveArea.MaxValue = deviation;
                    waveArea.MaxTimeTime = deviationTime;
                    waveArea.HlafMaxValue = threeMax;
                    waveArea.HalfMaxOutTimeFromOutOfRange = OutOfHalfDurationMax;
                    waveArea.HalfMaxOutTimeFromInToRange = InOfHalfDurationMax;
                    waveArea.Deviation = deviationPrecent;
                    waveArea.Phase = Phase;
                    waveArea.Status = status;

                    impulseAreas.Add(waveArea);
                }
            }

            return impulseAreas;
        }

        private static void FindIntersactionPoint(float Y1, float Y2, float Y3, float Y4, long X1, long X2, out long IntersactioX, out float IntersactioY)
        {
            // Rebases both times on X2, the earlier sample, so the doubles hold small offsets
            // instead of full tick counts.
            long concensusTime = X2;
            X1 -= concensusTime;
            X2 -= concensusTime;

            // The band edge runs from (0, Y2) to (X1, Y1) and the wave from (0, Y3) to (X1, Y4);
            // setting them equal gives x = X1 + (Y1 − Y4)/(slopeWave − slopeEdge). Example: X1 10,
            // edge 100 to 100, wave 80 to 120; the slopes are 0 and 4, so x = 10 + (100 − 120)/4 =
            // 5 and y = 120 + 4·(5 − 10) = 100.
            double lineFundamental = GetIncline(X2, Y2, X1, Y1);
            double lineWave = GetIncline(X2, Y3, X1, Y4);
            double xAxis = X1;
            double yAxis = Y1;
            double waveFloat = Y4;

            double newLine = yAxis - waveFloat + ((lineWave - lineFundamental) * xAxis);
            double temp = (lineWave - lineFundamental);

            // Truncation to long drops sub-tick fractions, and parallel segments make the divisor
            // zero.
            long intersactionResult = (long)(newLine / temp);
            IntersactioX = intersactionResult + concensusTime;

            double doubleTimeOut = intersactionResult;
            // Y is evaluated on the wave line at the truncated, rebased x.
            double AxesY = waveFloat + (lineWave * (doubleTimeOut - xAxis));
            IntersactioY = (float)AxesY;
        }


        /*
         *Desctiption
         *Calculate the incline over a time line - 
         */

        private static double GetIncline(long X1, float Y1, long X2, float Y2)
        {
            // The slope is the same whichever point comes first; equal X values divide by zero and
            // give infinity or NaN as a double.
            double deltaX = X1 - X2;
            double deltaY = Y1 - Y2;

            double result = deltaY / deltaX;
            return result;
        }

        private static int FindIndexInArray(List<long> Time, long StartTime, int WaveCounter)
        {
            // An empty vector or a start index past the end throws ArgumentException.
            if (Time.Count == 0)
                throw new ArgumentException("Time Vector must be bigger than 0");

            if (WaveCounter >= Time.Count)
                throw new ArgumentException("Counter must be less than Time Vector size");

            int result = WaveCounter;
            long maxTime = StartTime + MAX_DURATION_FOR_IMPULS_IN_MS;
            // Advances from WaveCounter to the first time not earlier than StartTime plus 50,000
            // ticks. Example: with samples every 10,000 ticks, WaveCounter at 1,010,000 and
            // StartTime 1,000,000, the first sample at or past 1,050,000 is four steps later.
            for (; result < Time.Count && Time[result] < maxTime; result++) ;

            // Running off the end returns -1.
            if (result >= Time.Count || Time[result] < maxTime)
            {
                return -1;
            }

            return result;
        }

        private static byte PhaseToByte(CodesPhase Phase)
        {
            switch (Phase)
            {
                // The values are the distinct bits 1, 2 and 4, and every other phase throws
                // ArgumentException.
                case CodesPhase.L1: return 1;
                case CodesPhase.L2: return 2;
                case CodesPhase.L3: return 4;
                default: throw new ArgumentException("Not suppoerted phase");
            }
        }


        #endregion
        #region private types

        /// <summary>
        /// Holds one phase's windows as two parallel lists; every caller adds a start and an end
        /// together, so index i of both lists is one window.
        /// </summary>
        private class InvestigateArea
        {
            private FENROBEX.Server.Common.Data.Codes.CodesPhase _Phase;
            private List<long> _StartTime;
            private List<long> _EndTime;

            private float _TenMinAvgValue;
            private float _NominalValue;

            public InvestigateArea(CodesPhase Phase)
            {
                _Phase = Phase;
                _StartTime = new List<long>();
                _EndTime = new List<long>();
            }

            public CodesPhase Phase { get { return _Phase; } set { _Phase = value; } }

            /// <summary>
            /// The getters return the live lists, not copies, so later clears or additions through
            /// the area change what earlier callers hold.
            /// </summary>
            public List<long> StartTime { get { return _StartTime; } set { _StartTime = value; } }

            public List<long> EndTime { get { return _EndTime; } set { _EndTime = value; } }

            public void AddStartTimePoint(long StartPoint)
            {
                _StartTime.Add(StartPoint);
            }

            public void AddEndTimePoint(long EndPoint)
            {
                _EndTime.Add(EndPoint);
            }

            /// <summary>
            /// Clears in place, which is why DetectTHDDiffIntervals copies the lists before calling
            /// this.
            /// </summary>
            public void ClearTimeVectors()
            {
                _StartTime.Clear();
                _EndTime.Clear();
            }
        }

        /// <summary>
        /// BiggerThan5MS is set when no end was found within the 50,000-tick window, and
        /// NoHalfDuration when a half-level crossing was missing or fell outside the crossing
        /// window.
        /// </summary>
        private enum ImpulseStatus
        {
            OK,
            BiggerThan5MS,
            NoHalfDuration
        }

        /*
         *Description:
         *helper class for all the time vectors.
         *It holds for every impulse the times and values found on the waveform
         *
         */

        private class WaveArea
        {
            /// <summary>
            /// The interpolated leaving and re-entry times, in ticks.
            /// </summary>
            public long OutOfRangeStartTime;
            public long OutOfRangeEndTime;
            /// <summary>
            /// MaxValue is the absolute deviation from the fundamental, not the wave's own value,
            /// while HlafMaxValue is the half-level on the wave's scale.
            /// </summary>
            public float MaxValue;
            public long MaxTimeTime;
            public float HlafMaxValue;
            /// <summary>
            /// The forward and backward half-level crossing times, which hold long.MaxValue when
            /// not found.
            /// </summary>
            public long HalfMaxOutTimeFromOutOfRange;
            public long HalfMaxOutTimeFromInToRange;
            public float Deviation;

            public CodesPhase Phase;

            public ImpulseStatus Status;

            /// <summary>
            /// Ticks between the leaving and re-entry crossings.
            /// </summary>
            public long Duration { get { return OutOfRangeEndTime - OutOfRangeStartTime; } }

            /// <summary>
            /// Ticks between the two half-level crossings.
            /// </summary>
            public long HalfValueDuration { get { return HalfMaxOutTimeFromInToRange - HalfMaxOutTimeFromOutOfRange; } }
        }

        #endregion
    }
}
