/*
 * Finds voltage events in measured graph data from nodes and prepares chart data for a PDF report.
 * The work runs as a state machine: the caller alternates GetReportRequest and SetReportResponse
 * until GetReportRequest returns null. The first request fetches the node topology, which fixes
 * the list of phases. Each phase is then scanned at 50 ms spacing for points whose min or max
 * cross the configured voltage limits, and the found regions, widened by 2 s and merged, are
 * rescanned at 5 ms spacing. The fine regions are merged across phases into events, the five
 * longest are kept, and chart data for each is fetched from the PCC, then the TFR (MSC) node, then
 * the WTG node. All progress is kept in private fields shared by both entry points, so each
 * request must be followed by its response before the next request; CreateDemoRMSReport then
 * builds the PDF.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.Common.RequestResponse.Node.Graph;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.Jobs;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup;
using FENROBEX.Server.Common.RequestResponse;
using FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup;
using FENROBEX.Node;
using static FENROBEX.Server.Common.RequestResponse.Common.TimeFrameDefinition;
using FENROBEX.Site.Common.CommonObjects;
using FENROBEX.Site.Common.Report.PriredorReport;




namespace FENROBEX.Site.Jobs
{
    /// <summary>
    /// All run state lives in instance fields. The state only returns to None at construction, so a
    /// finished instance keeps returning null from GetReportRequest.
    /// </summary>
    public class PriredorDataProccessor
    {
        private const double MIN_PRM_DIV_PERCANT = 1.0;
        /// <summary>
        /// Upper bound on the number of points asked for in one graph request; GetNumberOfPoints
        /// and GetNumberOfPointesForTenMin both clamp to it.
        /// </summary>
        private const int MAX_NUMBER_OF_POINTS = 50000;
        private const long MAX_DURATION_FOR_SUSPECT_IMPULS_IN_MS = 500000;
        private const long MAX_DURATION_FOR_IMPULS_IN_MS = 0;
        /// <summary>
        /// Point spacing for the coarse scan. Example: one hour is 3,600,000 ms / 50 = 72,000
        /// points, which is then clamped to 50,000.
        /// </summary>
        private const long MAX_DURATION_BETWEEN_POINTS_IN_MS = 50;
        /// <summary>
        /// Point spacing for the fine rescan of each suspect region. Example: a 5 s region gives
        /// 5,000 / 5 = 1,000 points.
        /// </summary>
        private const long MAX_DURATION_BETWEEN_POINTS_FOR_HIFH_RES_IN_MS = 5;
        private const long LVRT_EVENT_REGION_IN_SEC = 15;
        /// <summary>
        /// Chart requests are padded on each side by this many times the event duration. Example: a
        /// 4 s event gets 8 s before and 8 s after, so the chart covers 20 s.
        /// </summary>
        private const int EVENT_TIME_MARGIN_MULT_FACTOR = 2;
        /// <summary>
        /// Margin in seconds added on each side of every region the coarse scan finds. This gives
        /// the fine rescan room to catch the crossing's true edges.
        /// </summary>
        private const int EVENT_TIME_MARGIN_IN_SEC = 2;
        private const int NUMBER_OF_POINTS_FOR_WAVEFORM = 10000;
        /// <summary>
        /// Percent of the derived nominal value that GetWaveThreshold returns as the threshold.
        /// </summary>
        private const float WAVEFORM_IMPULSE_THRESHOLD_PRECENT = 10f;
        /// <summary>
        /// Number of events kept after merging; the longest ones win.
        /// </summary>
        private const int MAX_EVENTS_PER_DETECTION = 5;
        /// <summary>
        /// Point count for every per-event chart request.
        /// </summary>
        private const int MAX_POINTS_OF_CHART = 3500;
        private const double MARGIN_CHART_PERCENT = 200;

        /// <summary>
        /// When true, chart requests hold only the main voltage code per phase. When false, the
        /// VLLAVG and VNEVENT codes are also requested for most sub-report and chart combinations.
        /// </summary>
        private bool SelectMainPRM = true;
        /// <summary>
        /// Hysteresis in percent used to close a region in SuspectAreasDetected. With limits 90 and
        /// 110 and value 2, a point closes an open region only if its min is at least 91.8 and its
        /// max at most 107.8.
        /// </summary>
        private double _HYSTERESIS = 2;

        /// <summary>
        /// Padding added on each side of impulse-suspect areas in FindMinSuspectsArea and
        /// FindMaxSuspectsArea.
        /// </summary>
        private static TimeSpan DEFAULT_MARGIN_FOR_IMPULSE_REQUEST = TimeSpan.FromMilliseconds(25);

        private JobPriredorReportParameters _Parameters; 
        /// <summary>
        /// Loop counter whose meaning depends on _CurrentState. In the detection states it indexes
        /// _CurrentNodePhases; in ReportData it indexes EventsPhaseMergeCollection.Items.
        /// </summary>
        private int _CurrentStateCount;
        private int _NextStateCount;
        /// <summary>
        /// Index of the suspect region of the current phase that the fine scan is working on; it is
        /// reset to 0 when moving to the next phase.
        /// </summary>
        private int _CurrentInvestigateRegionIndex;
        private StateType _CurrentState;
        private StateType _NextState;
        /// <summary>
        /// Parameter group used for detection. It is set to V by InitializeProccessorObjecets; the
        /// VN and VNEVENT branches make all phases share one area.
        /// </summary>
        private CodesGroup _CurrentRequestedPRMCode;
        private DateTime _CurrentInvestigateStartTime;
        private DateTime _CurrentInvestigateEndTime;
        private DateTime _RequestedStartTime;
        private DateTime _RequestedEndTime;
        /// <summary>
        /// Lower voltage limit from the job parameters. A point's min at or below it marks a low
        /// excursion in SuspectAreasDetected.
        /// </summary>
        private double _ButtomLimitValue;
        /// <summary>
        /// Upper voltage limit from the job parameters. A point's max at or above it marks a high
        /// excursion.
        /// </summary>
        private double _ToplimitValue;
        private NetworkTopology _CurrentNodeTopology;
        private List<CodesPhase> _CurrentNodePhases;
        /// <summary>
        /// Regions from the coarse scan per phase, widened by the margin and then merged by
        /// MergeInvestigateAreas; they drive HighResultionDetection.
        /// </summary>
        private Dictionary<CodesPhase, InvestigateArea> _SuspectAreas;
        /// <summary>
        /// Regions from the fine scan per phase. EventPhaseFilter reads them once all phases are
        /// done.
        /// </summary>
        private Dictionary<CodesPhase, InvestigateArea> _DetectedAreas;
        /// <summary>
        /// Collects fine-scan regions for one phase across all of its suspect regions before being
        /// stored in _DetectedAreas.
        /// </summary>
        private InvestigateArea _DetectedAreaForCurrentPhase;
        /// <summary>
        /// Regions found in a single fine-scan response; they are copied into
        /// _DetectedAreaForCurrentPhase.
        /// </summary>
        private InvestigateArea _DetectedAreaForCurrentPoint;
        private PriredorSubReport _CurrentSubReportType;
        private string _SiteName = "SITE NAME" ;

        /// <summary>
        /// Events selected for charting; it is filled when the fine scan ends and read in
        /// ReportData.
        /// </summary>
        public InterestingEvnetCollection EventsPhaseMergeCollection { get; private set; }
        /// <summary>
        /// Chooses the target node in GetReportRequest and the slot that ReportData responses fill;
        /// it steps PCC → MSC → WTG.
        /// </summary>
        public PriredorChartType CurrentChartType { get; private set; }
        /// <summary>
        /// Chart graphs keyed by event index (position in EventsPhaseMergeCollection.Items) and
        /// then by chart type.
        /// </summary>
        public Dictionary<int, Dictionary<PriredorChartType, List<Graph>>> ChartDataResponsforEachEvent { get; private set; }

        

        public PriredorDataProccessor(JobPriredorReportParameters Parameters)
        {
            _Parameters = Parameters;            
            // Starting in None makes the first GetReportRequest call InitializeProccessorObjecets,
            // so most fields stay unset until then.
            _CurrentState = StateType.None; 
            _CurrentSubReportType = PriredorSubReport.PCC_OVER_VOLTAGE;
            _CurrentStateCount = 0;

            // Without a site name in the parameters, the report keeps the placeholder title in
            // _SiteName.
            if(!string.IsNullOrEmpty(Parameters.SiteName))
            {
                _SiteName = Parameters.SiteName;
            }

        }
        
        /// <summary>
        /// Builds the next request for the current state, or returns null when the state needs no
        /// request. After ProcessFinish, null means the run is over. Some states also advance the
        /// state machine here, not only in SetReportResponse.
        /// </summary>
        public FENROBEXRequest GetReportRequest()
        {
            GraphRequest Request = null;
            FENROBEXRequest RequestToSend = new FENROBEXRequest();

            ReportState("Request Required");

            //switch by State to why request required
            switch (_CurrentState)
            {
                // First call: reset all run state, then ask for topology; CreateTopologyRequest
                // moves the state to FindTopology.
                case StateType.None:
                    InitializeProccessorObjecets();
                    Request = CreateTopologyRequest();
                    break;
                    
                // Coarse scan of the whole investigate window for the phase at _CurrentStateCount,
                // with 50 ms point spacing.
                case StateType.DetectInterstingRegionsLowRes:
                    Request = DetectDiffIntervals(_CurrentRequestedPRMCode, _ButtomLimitValue, _ToplimitValue, _CurrentInvestigateStartTime, _CurrentInvestigateEndTime, MAX_DURATION_BETWEEN_POINTS_IN_MS);
                    break;
                    
                // Fine scan of one suspect region, chosen by _CurrentStateCount (phase) and
                // _CurrentInvestigateRegionIndex (region).
                case StateType.DetectInterstingRegionsHighRes:
                    Request = HighResultionDetection();
                    break;
                case StateType.ReportData:
                    
                    // The chart dictionary is created once, at the start of the PCC pass. The MSC
                    // and WTG passes then add to the same per-event entries.
                    if(_CurrentStateCount == 0 && CurrentChartType == PriredorChartType.PCC)
                    {
                        ChartDataResponsforEachEvent = new Dictionary<int, Dictionary<PriredorChartType, List<Graph>>>();
                    }                    

                    // While events remain in the current pass, request the chart for the current
                    // event. Otherwise the run ends: Request stays null, so this call returns
                    // null. With zero selected events this happens on the first ReportData call.
                    if (EventsPhaseMergeCollection.Items.Count > _CurrentStateCount)
                    {
                        Request = GetRequestForEvent(_CurrentSubReportType, EventsPhaseMergeCollection.Items[_CurrentStateCount]);
                    }
                    else
                    {
                        _CurrentStateCount = 0;
                        _CurrentState = StateType.ProcessFinish;
                    }

                    break;
                
            }


            // Null here covers FindTopology (waiting for a response), ProcessFinish, and the other
            // states this method does not handle.
            if (Request == null)
            {
                return null;
            }
       
            RequestItem item = new RequestItem();
            // The target node follows CurrentChartType. It stays PCC through topology and
            // detection, so those requests go to the PCC node.
            string pccNodePhysical = _Parameters.PCCNodePhysicalName;

            if (CurrentChartType == PriredorChartType.MSC)
            {
                pccNodePhysical = _Parameters.TFRNodePhysicalName;
            }
            else if (CurrentChartType == PriredorChartType.WTG)
            {
                pccNodePhysical = _Parameters.WTGNodePhysicalName;
            }

            item.TargetComponents.Add(pccNodePhysical);

            item.RequestData = Request;

            RequestToSend = new FENROBEXRequest();
            RequestToSend.RequestItems.Add(item);

            return RequestToSend;
        }

        /// <summary>
        /// Consumes the response to the last request and advances the counters and state. Each call
        /// must answer the request made in the same state.
        /// </summary>
        public void SetReportResponse(GraphResponse Response)
        {
            ReportState("Process Response");

            switch (_CurrentState)
            {
                case StateType.None:
                    // A response in None means no request was ever built, so the call is rejected.
                    throw new Exception("Response receive and any request didnt send! :(");

                case StateType.FindTopology:
                    // Only the topology of the first graph is used; it decides how many phases the
                    // scans loop over.
                    _CurrentNodeTopology = Response.Graphs[0].NominalValues.Topology;
                    SetCurrentNodePhases(_CurrentNodeTopology);
                    // Switches to the coarse-scan state and creates one empty suspect area per
                    // phase. The first coarse request is built on the next GetReportRequest.
                    DetectDiffIntervals();

                    break;
                
                case StateType.DetectInterstingRegionsLowRes:
                    CodesPhase CurrentPhase = _CurrentNodePhases[_CurrentStateCount];
                    _DetectedAreaForCurrentPhase = new InvestigateArea(CurrentPhase);
                    // Coarse-scan regions are widened by EVENT_TIME_MARGIN_IN_SEC on each side.
                    SuspectAreasDetected(Response, _DetectedAreaForCurrentPhase, true);

                    // For a neutral-type group, one request covers every phase, so the same
                    // InvestigateArea instance is stored for each phase and they share its lists.
                    if (_CurrentRequestedPRMCode == CodesGroup.VN || _CurrentRequestedPRMCode == CodesGroup.VNEVENT)
                    {
                        //Copy Value from VN to VA - VB - VC
                        foreach (CodesPhase Phase in _CurrentNodePhases)
                        {
                            _SuspectAreas[Phase] = _DetectedAreaForCurrentPhase;
                        }
                    }
                    else
                    {
                        _SuspectAreas[CurrentPhase] = _DetectedAreaForCurrentPhase;
                    }
                    
                    _CurrentStateCount++;

                    // After the last phase the coarse results are merged per phase, and the fine
                    // scan starts at phase 0, region 0.
                    if (_CurrentStateCount >= _CurrentNodePhases.Count)
                    {
                        _CurrentStateCount = 0;
                        _CurrentState = StateType.DetectInterstingRegionsHighRes;

                        foreach (CodesPhase Phase in _SuspectAreas.Keys)
                        {
                            MergeInvestigateAreas(_SuspectAreas[Phase]);
                        }
                    }
                    break;

                case StateType.DetectInterstingRegionsHighRes:
                    CurrentPhase = _CurrentNodePhases[_CurrentStateCount];
                    // Fine-scan regions are kept without margin.
                    _DetectedAreaForCurrentPoint = new InvestigateArea(CurrentPhase);

                    SuspectAreasDetected(Response, _DetectedAreaForCurrentPoint, false);

                    // At the first region of a phase, a new accumulator is started for that phase.
                    if (_CurrentInvestigateRegionIndex == 0)
                    {
                        _DetectedAreaForCurrentPhase = new InvestigateArea(CurrentPhase);
                    }

                    // If the phase counter is already past the last phase, skip straight to event
                    // merging and selection.
                    if (_CurrentStateCount >= _CurrentNodePhases.Count)
                    {
                        _CurrentStateCount = 0;
                        _CurrentState = StateType.ReportData;
                        EventsPhaseMergeCollection = EventPhaseFilter(_DetectedAreas);
						EventsPhaseMergeCollection = SelectEventsBySeverityCriteria(SeverityCriteria.LongestDuration, MAX_EVENTS_PER_DETECTION, EventsPhaseMergeCollection);
                    }
                    else if (_CurrentInvestigateRegionIndex >= _SuspectAreas[CurrentPhase].EndTime.Count-1)
                    {
                        // The start and end lists are copied pairwise, keeping index i of both
                        // lists as one region.
                        for (int i = 0; i < _DetectedAreaForCurrentPoint.StartTime.Count; i++)
                        {
                            _DetectedAreaForCurrentPhase.AddStartTimePoint(_DetectedAreaForCurrentPoint.StartTime[i]);
                            _DetectedAreaForCurrentPhase.AddEndTimePoint(_DetectedAreaForCurrentPoint.EndTime[i]);
                        }

                        //if its VN so its take the same start & end time for VA, VB, VC
                        if (_CurrentRequestedPRMCode == CodesGroup.VN )
                        {
                            foreach (CodesPhase Phase in _SuspectAreas.Keys)
                            {
                                // Dictionary.Add throws if the phase key is already present, so
                                // each phase may be stored only once per run.
                                _DetectedAreas.Add(Phase, _DetectedAreaForCurrentPhase);
                            }
                        }
                        else
                        {
                            _DetectedAreas.Add(CurrentPhase, _DetectedAreaForCurrentPhase);

                            // Move on to the next phase; the region index is reset below so the
                            // next fine request starts at that phase's first region.
                            _CurrentStateCount++;

                            if (_CurrentStateCount >= _CurrentNodePhases.Count)
                            {
                                _CurrentState = StateType.ReportData;
                                // All phases done: merge overlapping regions across phases into
                                // events, then keep the MAX_EVENTS_PER_DETECTION longest.
                                EventsPhaseMergeCollection = EventPhaseFilter(_DetectedAreas);
                                EventsPhaseMergeCollection = SelectEventsBySeverityCriteria(SeverityCriteria.LongestDuration, MAX_EVENTS_PER_DETECTION, EventsPhaseMergeCollection);    

                                _CurrentStateCount = 0;
                            }

                            _CurrentInvestigateRegionIndex = 0;
                        }
                    }
                    else
                    {
                        // Not the last region yet: store this region's results and advance to the
                        // next region for the next request.
                        for (int i = 0; i < _DetectedAreaForCurrentPoint.StartTime.Count; i++)
                        {
                            _DetectedAreaForCurrentPhase.AddStartTimePoint(_DetectedAreaForCurrentPoint.StartTime[i]);
                            _DetectedAreaForCurrentPhase.AddEndTimePoint(_DetectedAreaForCurrentPoint.EndTime[i]);
                        }

                        _CurrentInvestigateRegionIndex++;
                    }

                    break;
                                
                case StateType.ReportData:
                    // Responses are stored by event index and chart type; a repeat for the same
                    // pair replaces the graphs.
                    if (!ChartDataResponsforEachEvent.ContainsKey(_CurrentStateCount))
                    {                        
                        ChartDataResponsforEachEvent.Add(_CurrentStateCount, new Dictionary<PriredorChartType, List<Graph>>());
                    }

                    if (!ChartDataResponsforEachEvent[_CurrentStateCount].ContainsKey(CurrentChartType))
                    {
                        ChartDataResponsforEachEvent[_CurrentStateCount].Add(CurrentChartType, Response.Graphs);
                    }
                    else
                    {
                        ChartDataResponsforEachEvent[_CurrentStateCount][CurrentChartType] = Response.Graphs;
                    }

                    // At the last event of a pass, the next chart type starts again at event 0.
                    // After the WTG pass the counter passes the last event, so the next
                    // GetReportRequest finishes. Example with 2 events: PCC 0,1 → MSC 0,1 → WTG
                    // 0,1 → counter 2 → ProcessFinish.
                    if (_CurrentStateCount >= EventsPhaseMergeCollection.Items.Count - 1)
                    {                        
                        if (CurrentChartType == PriredorChartType.PCC)
                        {
                            CurrentChartType = PriredorChartType.MSC;
                            _CurrentStateCount = 0;
                        }
                        else if (CurrentChartType == PriredorChartType.MSC)
                        {
                            CurrentChartType = PriredorChartType.WTG;
                            _CurrentStateCount = 0;
                        }
                        else
                        {
                            _CurrentStateCount++;
                        }
                    }
                    else
                    {
                        _CurrentStateCount++;
                    }
                    
                    break;

                // These states take no action on a response.
                case StateType.DetectLVRTRegions:
                case StateType.MergeAreas:

                case StateType.ProcessFinish:
                case StateType.CreateReport:
                default:
                    break;
            }
        }

        
        /// <summary>
        /// Call after GetReportRequest has returned null, because it reads
        /// ChartDataResponsforEachEvent together with the voltage limits. Failures in building the
        /// presentation or exporting are rethrown as new exceptions with a fixed message.
        /// </summary>
        public void CreateDemoRMSReport()
        {
            DemoPriredorReport reportSpecific = new DemoPriredorReport(_SiteName);

            reportSpecific.CreateReport();
            try
            {
                reportSpecific.CreatePCCVoltageEventsPresentation(ChartDataResponsforEachEvent, _ToplimitValue, _ButtomLimitValue);
            }
            catch (Exception)
            {
                throw new Exception("Creat of PCC voltage outside limits event failed!");
            }

            try
            {
                // The PDF is written to the path given in the job parameters.
                reportSpecific.ExportToPdf(_Parameters.FilePath);
            }
            catch(Exception)
            {
                throw new Exception("Export data to pdf format failed!");
            }

        }

        /// <summary>
        /// Requests chart data around one event, padded on both sides by
        /// EVENT_TIME_MARGIN_MULT_FACTOR times its duration, at MAX_POINTS_OF_CHART points.
        /// Example: an event of 4 s starting at t is requested from t−8 s to t+12 s.
        /// </summary>
        private FENROBEX.Server.Common.RequestResponse.Node.Graph.GraphRequest GetRequestForEvent(PriredorSubReport SubReportType, InterstingEvent Event)
        {
            List<string> parameters = BuildParametersListForEachSubReportEvent(SubReportType, Event);

            TimeSpan RequestMargin = new TimeSpan(Event.EventDuration.Ticks * EVENT_TIME_MARGIN_MULT_FACTOR);
            

            return GetGraphsRequestFromNode(Event.EventStartTime - RequestMargin, Event.EventEndTime + RequestMargin, MAX_POINTS_OF_CHART, parameters);
        }

        /// <summary>
        /// Picks the parameter codes for one event from the sub-report type and CurrentChartType,
        /// one group per phase that took part in the event. Combinations without a case, such as
        /// PCC_FREQ_OUT_LIMIT or LVRT with MSC, give an empty list.
        /// </summary>
        private List<string> BuildParametersListForEachSubReportEvent(PriredorSubReport SubReport , InterstingEvent Event)
        {
            List<string> ParametersList = new List<string>();

            switch (SubReport)
            {
                case PriredorSubReport.PCC_OVER_VOLTAGE:
                    switch(CurrentChartType)
                    {
                        case PriredorChartType.PCC:
                            foreach (CodesPhase Phase in Event.StartTimePerPhaseCollection.Keys)
                            {
                                // PhaseToCode turns, for example, group V and phase Vb into
                                // "V_V2".
                                ParametersList.Add(PhaseToCode(CodesGroup.V, Phase));

                                if (!SelectMainPRM)
                                {
                                    // These names are built from the enum names themselves, for
                                    // example "VLLAVG_Va". GetGraphsRequestFromNode uppercases
                                    // them before CodeFactory parses them.
                                    ParametersList.Add(CodesGroup.VLLAVG.ToString() + "_" + Phase.ToString());
                                    ParametersList.Add(CodesGroup.VNEVENT.ToString() + "_" + Phase);
                                }
                            }
                            break;

                        case PriredorChartType.MSC:
                            foreach (CodesPhase Phase in Event.StartTimePerPhaseCollection.Keys)
                            {
                                ParametersList.Add(PhaseToCode(CodesGroup.V, Phase));

                                if (!SelectMainPRM)
                                {
                                    ParametersList.Add(CodesGroup.VNEVENT.ToString() + "_" + Phase);
                                }
                            }
                            break;

                        case PriredorChartType.WTG:
                            foreach (CodesPhase Phase in Event.StartTimePerPhaseCollection.Keys)
                            {
                                ParametersList.Add(PhaseToCode(CodesGroup.V, Phase));

                                if (!SelectMainPRM)
                                {
                                    ParametersList.Add(CodesGroup.VLLAVG.ToString() + "_" + Phase.ToString());
                                    ParametersList.Add(CodesGroup.VNEVENT.ToString() + "_" + Phase);
                                }
                            }
                            break;
                    }
                    break;

                case PriredorSubReport.PCC_PF_OUT_LIMIT:
                    switch (CurrentChartType)
                    {
                        case PriredorChartType.PCC:
                            foreach (CodesPhase Phase in Event.StartTimePerPhaseCollection.Keys)
                            {
                                ParametersList.Add(CodesGroup.VLLAVG.ToString() + "_" + Phase.ToString());
                                
                                if (!SelectMainPRM)
                                {
                                    ParametersList.Add(CodesGroup.VNEVENT.ToString() + "_" + Phase);
                                }
                            }
                            break;

                        case PriredorChartType.MSC:
                            foreach (CodesPhase Phase in Event.StartTimePerPhaseCollection.Keys)
                            {
                                ParametersList.Add(CodesGroup.VNEVENT.ToString() + "_" + Phase);
                            }
                            break;
 

                        case PriredorChartType.WTG:
                            foreach (CodesPhase Phase in Event.StartTimePerPhaseCollection.Keys)
                            {
                                ParametersList.Add(CodesGroup.VLLAVG.ToString() + "_" + Phase.ToString());

                                if (!SelectMainPRM)
                                {
                                    ParametersList.Add(CodesGroup.VNEVENT.ToString() + "_" + Phase);
                                }
                            }
                            break;
                    }                   
                    break;

                case PriredorSubReport.PCC_FREQ_OUT_LIMIT:
                    switch (CurrentChartType)
                    {
                        case PriredorChartType.PCC:
                            foreach (CodesPhase Phase in Event.StartTimePerPhaseCollection.Keys)
                            {
                                ParametersList.Add(CodesGroup.VN.ToString() + "_" + Phase.ToString());

                                if (!SelectMainPRM)
                                {
                                    ParametersList.Add(CodesGroup.VLLAVG.ToString() + "_" + Phase);
                                }
                            }
                            break;

                        case PriredorChartType.WTG:
                            foreach (CodesPhase Phase in Event.StartTimePerPhaseCollection.Keys)
                            {
                                ParametersList.Add(CodesGroup.VN.ToString() + "_" + Phase.ToString());

                                if (!SelectMainPRM)
                                {
                                    ParametersList.Add(CodesGroup.VLLAVG.ToString() + "_" + Phase);
                                }
                            }
                            break;
                    }                    
                    break;

                case PriredorSubReport.LVRT:
                    switch (CurrentChartType)
                    {
                        case PriredorChartType.PCC:
                            foreach (CodesPhase Phase in Event.StartTimePerPhaseCollection.Keys)
                            {
                                ParametersList.Add(CodesGroup.V.ToString() + "_" + Phase.ToString());

                                if (!SelectMainPRM)
                                {
                                    ParametersList.Add(CodesGroup.VNEVENT.ToString() + "_" + Phase);
                                    ParametersList.Add(CodesGroup.VLLAVG.ToString() + "_" + Phase);
                                }
                            }
                            break;

                        case PriredorChartType.WTG:
                            foreach (CodesPhase Phase in Event.StartTimePerPhaseCollection.Keys)
                            {
                                ParametersList.Add(CodesGroup.V.ToString() + "_" + Phase.ToString());

                                if (!SelectMainPRM)
                                {
                                    ParametersList.Add(CodesGroup.VNEVENT.ToString() + "_" + Phase);
                                    ParametersList.Add(CodesGroup.VLLAVG.ToString() + "_" + Phase);
                                }
                            }
                            break;
                    }
                    break;
            }

            return ParametersList;
        }

        /// <summary>
        /// Returns a new collection with up to NumberOfElementsToReturn events ranked by the
        /// criterion. The input list is sorted in place, so its order changes. Only LongestDuration
        /// is handled; any other criterion returns an empty collection. Example: durations 3 s, 9
        /// s, 1 s with a limit of 2 give 9 s and 3 s.
        /// </summary>
        private InterestingEvnetCollection SelectEventsBySeverityCriteria(SeverityCriteria severityCriteria, int NumberOfElementsToReturn, InterestingEvnetCollection EventsCollection)
        {
            InterestingEvnetCollection ReturnEventCollection = new InterestingEvnetCollection();

            switch (severityCriteria)
            {
                case SeverityCriteria.LongestDuration:                    
                    EventsCollection.Items.Sort(CompareEventsByDuration);

                    // Lowers the count to the number of events, so the copy loop never reads past
                    // the end.
                    if (EventsCollection.Items.Count < NumberOfElementsToReturn)
                    {
                        NumberOfElementsToReturn = EventsCollection.Items.Count;
                    }

                    for (int i = 0; i < NumberOfElementsToReturn; i++)
                    {
                        ReturnEventCollection.Items.Add(EventsCollection.Items[i]);
                    }
                    break;
            }

            return ReturnEventCollection;
        }

        /// <summary>
        /// The arguments are compared in reverse order, so List.Sort orders events from longest to
        /// shortest.
        /// </summary>
        private int CompareEventsByDuration(InterstingEvent Ev1, InterstingEvent Ev2)
        {
            return Ev2.EventDuration.CompareTo(Ev1.EventDuration);
        }

        /// <summary>
        /// Turns per-phase regions into cross-phase events. Each region first becomes a
        /// single-phase event. After sorting, a sweep joins every event that starts at or before
        /// the latest end seen so far. Example: Va 1–5 s, Vb 4–8 s, Vc 10–12 s give one event with
        /// Va and Vb (end 8 s) and a second event with Vc.
        /// </summary>
        private InterestingEvnetCollection EventPhaseFilter(Dictionary<CodesPhase, InvestigateArea> InterstingArea )
        {
            InterestingEvnetCollection InterestingEvents  = new InterestingEvnetCollection();
            InterestingEvnetCollection OutPutEvent = new InterestingEvnetCollection();
            InvestigateArea InterestingPerPhase;
            InterstingEvent AddedEvent ;

            //Insert to one event container all events per phase 
            foreach (KeyValuePair<CodesPhase, InvestigateArea> Plase in InterstingArea)
            {
                InterestingPerPhase = Plase.Value;
                for (int TimeIndex = 0; TimeIndex < InterestingPerPhase.StartTime.Count; TimeIndex++ )
                {
                    AddedEvent = new InterstingEvent(InterestingPerPhase.StartTime[TimeIndex]);
                    AddedEvent.AddPhaseEvent(Plase.Key, InterestingPerPhase.StartTime[TimeIndex], InterestingPerPhase.EndTime[TimeIndex]);
                    InterestingEvents.AddEvent(AddedEvent);
                }
            }

            // With no regions, the empty collection is returned before Items[0] is read.
            if (InterestingEvents.Items.Count < 1)
            {
                return InterestingEvents;
            }
            //Sork events by start time
            InterestingEvents.Sort();

            DateTime StartTime = InterestingEvents.Items[0].EventStartTime; // Start Time  = Start Time from first event
            DateTime EndTime = InterestingEvents.Items[0].EventEndTime;     // End Time  = End Time  from first event 
            InterstingEvent Event = new InterstingEvent(StartTime);

            foreach(InterstingEvent itsEvent in InterestingEvents.Items)
            {
                // The first item always joins the initial event, because its start is not after
                // its own end.
                if (EndTime >= itsEvent.EventStartTime) //if event starts before end of last event
                {
                    Event.AddPhaseEvent(itsEvent.LastPhase, itsEvent.EventStartTime, itsEvent.EventEndTime);
                }
                else
                {
                    OutPutEvent.AddEvent(Event);                    //insert event to collection
                    StartTime = itsEvent.EventStartTime;            //set next start event
                    Event = new InterstingEvent(StartTime);
                    Event.AddPhaseEvent(itsEvent.LastPhase, itsEvent.EventStartTime, itsEvent.EventEndTime);
                }

                // EndTime keeps the largest end seen so far. A later short event inside a long one
                // therefore does not shorten the group.
                if (itsEvent.EventEndTime > EndTime)
                {
                    EndTime = itsEvent.EventEndTime;   //end time = biggest event end time over all overlaping events   
                }
            }

            // The last group is never emitted inside the loop, so it is added here.
            OutPutEvent.AddEvent(Event);

            return OutPutEvent;
        }

        #region AUXILIARY FUNCTIONS

        private void ReportState(string message) { }

        /// <summary>
        /// Resets every field a run depends on, so all state starts from the job parameters. The
        /// time frame must be a FixedTimeFrameDetails; any other type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        private void InitializeProccessorObjecets()
       {
            //Copy fields frome Paramters to local fields for easier use
            _RequestedStartTime = ((FixedTimeFrameDetails)_Parameters.TimeFrameDetails.Details).StartTimeUtc;
            _RequestedEndTime = ((FixedTimeFrameDetails)_Parameters.TimeFrameDetails.Details).EndTimeUtc;

            _CurrentInvestigateStartTime = _RequestedStartTime;
            _CurrentInvestigateEndTime = _RequestedEndTime;
            _CurrentRequestedPRMCode= CodesGroup.V;

            _ButtomLimitValue = _Parameters.VoltageLowLimit;
            _ToplimitValue = _Parameters.VoltageHighLimit;

            _CurrentInvestigateRegionIndex = 0;
            _CurrentStateCount = 0;          
            _CurrentState = StateType.None;
            // SetCurrentNodePhases appends to this list, so it must be a new, empty list before
            // the topology response arrives.
            _CurrentNodePhases = new List<CodesPhase>();

            _SuspectAreas = new Dictionary<CodesPhase, InvestigateArea>();
            _DetectedAreas = new Dictionary<CodesPhase, InvestigateArea>();
           
            // Chart passes always start with PCC, and detection requests target the PCC node while
            // this holds.
            CurrentChartType = PriredorChartType.PCC;
            _CurrentSubReportType = PriredorSubReport.PCC_OVER_VOLTAGE;           
        }       

        /// <summary>
        /// Asks for just 2 points of RMS_V1 over the whole window; only the topology in the
        /// response's nominal values is used. Sets FindTopology before returning, so the next
        /// response is read as topology.
        /// </summary>
        private GraphRequest CreateTopologyRequest()
        {
            List<string> parameters = new List<string>();
            parameters.Add("RMS_V1");            

            _CurrentState = StateType.FindTopology;

            //Get Graph Request to ask for wave form 
            return GetGraphsRequestFromNode(_CurrentInvestigateStartTime, _CurrentInvestigateEndTime, 2, parameters);
       }
 
        /// <summary>
        /// Builds the fine-scan request for the current phase and region at 5 ms spacing. If the
        /// phase has no suspect regions, the whole investigate window is scanned instead.
        /// </summary>
        private GraphRequest HighResultionDetection()
        {
            CodesPhase CurrentPhase = _CurrentNodePhases[_CurrentStateCount];
            List<DateTime> StartTime = _SuspectAreas[CurrentPhase].StartTime;
            List<DateTime> EndTime = _SuspectAreas[CurrentPhase].EndTime;
            DateTime CurrentStartTime = _CurrentInvestigateStartTime;
            DateTime CurrentEndTime = _CurrentInvestigateEndTime ;
            
            if(StartTime.Count >0)
            {
                // _CurrentInvestigateRegionIndex must be below the region count here;
                // SetReportResponse resets it to 0 after a phase's last region.
                CurrentStartTime = StartTime[_CurrentInvestigateRegionIndex];
            }
            if(EndTime.Count > 0)
            {
                CurrentEndTime = EndTime[_CurrentInvestigateRegionIndex];
            }

            return DetectSuspectRegionsByPhase(_CurrentRequestedPRMCode, CurrentStartTime, CurrentEndTime, MAX_DURATION_BETWEEN_POINTS_FOR_HIFH_RES_IN_MS);
        }

        private Dictionary<CodesPhase, InvestigateArea> FindLVRTEvents(FENROBEXNode Node, CodesGroup PrmCode, float ButtomValue, float TopValue, DateTime StartTime, DateTime EndTime, LVRTGridPointsCollection GridPoints)
        {
            Dictionary<CodesPhase, InvestigateArea> InvestigateAreas = new Dictionary<CodesPhase, InvestigateArea>();

            return InvestigateAreas;
        }

        /// <summary>
        /// Sets the order of phases that _CurrentStateCount indexes during detection. Wye gives
        /// three phase-to-neutral entries, Delta three line-to-line entries, and Split, SingleLN or
        /// any unknown topology a single entry.
        /// </summary>
        private void SetCurrentNodePhases(NetworkTopology Topology)
        {
            switch (Topology)
            {
                case NetworkTopology.SingleLN:
                    _CurrentNodePhases.Add(CodesPhase.Va);
                    break;

                case NetworkTopology.Split:
                    _CurrentNodePhases.Add(CodesPhase.VAB);
                    break;

                case NetworkTopology.Delta:
                    _CurrentNodePhases.Add(CodesPhase.VAB);
                    _CurrentNodePhases.Add(CodesPhase.VBC);
                    _CurrentNodePhases.Add(CodesPhase.VCA); 
                    break;

                case NetworkTopology.Wye:
                    _CurrentNodePhases.Add(CodesPhase.Va);
                    _CurrentNodePhases.Add(CodesPhase.Vb);
                    _CurrentNodePhases.Add(CodesPhase.Vc);
                    break;
                
                default:
                    _CurrentNodePhases.Add(CodesPhase.Va);
                    break;
            }
        }

        private bool IsLVRT(FENROBEXNode Node, CodesPhase Phase, CodesGroup PrmCode, DateTime StartTime, DateTime EndTime, LVRTGridPointsCollection GridPoints)
        {
            return false;
        }
 
        /// <summary>
        /// Builds one interpolated point per time in StartTimeList, for the first NumberOfPoints
        /// entries, so the list must hold at least that many. Each value is found on the line
        /// through a grid point and the next grid point. Example: grid points (0, 0.2) and (1000,
        /// 0.9) at time 250 give slope 0.0007 and value 0.375. An empty grid gives an empty result.
        /// </summary>
        private LVRTGridPointsCollection BuildLVRTGraph(LVRTGridPointsCollection GridPoints, List<long> StartTimeList, int NumberOfPoints)
        {
            LVRTGridPointsCollection RetVal = new LVRTGridPointsCollection(NumberOfPoints);
            if (GridPoints.Count < 1)
            {
                return RetVal;
            }

            for (int EntryPointsTimeIndex = 0; EntryPointsTimeIndex < NumberOfPoints; EntryPointsTimeIndex++)
            {
                long CurrentPointTime = StartTimeList[EntryPointsTimeIndex];
                int PointIndex = GridPoints.GetPointIndex(CurrentPointTime - StartTimeList[0]);
                LVRTGridPoint LVTRPoint = GridPoints.GetContainsPoint(PointIndex);
                LVRTGridPoint LVTRNextPoint = GridPoints.GetPoint(PointIndex+1);

                //Insert point to Y value by interpulation between tow closest points
                double Slope = ( LVTRNextPoint.Value - LVTRPoint.Value)/(LVTRNextPoint.StartTime - LVTRPoint.StartTime);
                double ValueInTime = Slope*((double)(CurrentPointTime - LVTRPoint.StartTime)) + LVTRPoint.Value;
                LVRTGridPoint newPoint = new LVRTGridPoint((long)CurrentPointTime, ValueInTime);
                RetVal.Add(newPoint);
            }

            return RetVal;
        }

        /// <summary>
        /// Rewrites one area so that regions overlapping their predecessor become one region. It
        /// compares each start with the previous region's end only, so the regions must already be
        /// in time order. Example: 10–14, 12–18, 30–34 become 10–18 and 30–34. An area with no
        /// regions is left as is.
        /// </summary>
        private void MergeInvestigateAreas(InvestigateArea DetectedAreas)
        {
            // The lists are copied first because ClearTimeVectors empties the same lists the
            // properties return.
            List<DateTime> StartandTimeList = new List<DateTime>(DetectedAreas.StartTime);
            List<DateTime> EndTimeList = new List<DateTime>(DetectedAreas.EndTime);


            if (StartandTimeList.Count == 0 || EndTimeList.Count == 0)
            {
                return;
            }

            DateTime LastMaximumTime = StartandTimeList[0];
            bool FlagFirst = false;

            DetectedAreas.ClearTimeVectors();

            for (int i = 1; i < StartandTimeList.Count; i++)
            { 
                FlagFirst= false;

                // A gap before region i closes the current run, which started at LastMaximumTime,
                // at the previous region's end.
                if (StartandTimeList[i] > EndTimeList[i - 1])
                {
                    DetectedAreas.AddStartTimePoint(LastMaximumTime);
                    DetectedAreas.AddEndTimePoint(EndTimeList[i - 1]);
                    LastMaximumTime = StartandTimeList[i];
                }
            }

            if (!FlagFirst)
            {
                // The final run always ends at the last region's end.
                DetectedAreas.AddStartTimePoint(LastMaximumTime);
                DetectedAreas.AddEndTimePoint(EndTimeList[EndTimeList.Count - 1]);
            }
        }

        #region REFACTORING OF OLD CREAT
        /// <summary>
        /// Enters the coarse-scan state at phase 0 and creates an empty suspect area for every
        /// phase to scan. For VN only the first phase's code is used, because one neutral series
        /// serves all phases. The phase key comes back from the code through CodeToPhase, for
        /// example "V_V12" gives VAB.
        /// </summary>
        private void DetectDiffIntervals()
        {
            _CurrentState = StateType.DetectInterstingRegionsLowRes;
            _CurrentStateCount = 0;

            List<string> PRMTable10Min = new List<string>();
            foreach (CodesPhase Phase in _CurrentNodePhases)
            {
                PRMTable10Min.Add(PhaseToCode(_CurrentRequestedPRMCode, Phase));
                if (_CurrentRequestedPRMCode == CodesGroup.VN)
                    break;
            }

            CodesPhase CurrentPhase;
            List<DateTime> TimeListStartTime;
            List<DateTime> TimeListEndTime;
            List<DateTime> AggrigateTimeList = new List<DateTime>();
            List<DateTime> AggrigateTimeListEnd = new List<DateTime>();

            foreach (string Code in PRMTable10Min)
            {
                CurrentPhase = CodeToPhase(Code);
                TimeListStartTime = new List<DateTime>();
                TimeListEndTime = new List<DateTime>();
                AggrigateTimeList = new List<DateTime>();
                AggrigateTimeListEnd = new List<DateTime>();

                TimeListStartTime.Add(_CurrentInvestigateStartTime);
                TimeListEndTime.Add(_CurrentInvestigateEndTime);

                InvestigateArea NextStepInvestigateArea = new InvestigateArea(CurrentPhase);
                NextStepInvestigateArea.AddStartTimePoint(_CurrentInvestigateStartTime);
                NextStepInvestigateArea.AddEndTimePoint(_CurrentInvestigateEndTime);
                
                InvestigateArea SuspectTimeListAndEnd = new InvestigateArea(CurrentPhase);
                // Dictionary.Add throws on a repeated phase. Each run starts with a fresh
                // dictionary, so this runs once per run.
                _SuspectAreas.Add(CurrentPhase, SuspectTimeListAndEnd);
            }
        }
        #endregion

        /// <summary>
        /// Scans each returned graph point by point and records regions where the per-point min
        /// falls to the lower limit or the max reaches the upper limit. A region opens at its first
        /// such point. It closes when the excursion changes direction, when one point shows both
        /// excursions after only one was seen, or when a point lies inside the hysteresis band
        /// (closing at the previous point's end). A region still open at the end closes at the last
        /// point.
        /// </summary>
        private void SuspectAreasDetected(GraphResponse Response, InvestigateArea InvestigateArea, bool AddMarginToDetection)
        {
            TimeSpan DefaultRequestedMargin = new TimeSpan(EVENT_TIME_MARGIN_IN_SEC * TimeSpan.TicksPerSecond);
            CodesPhase CurrentPhase = _CurrentNodePhases[_CurrentStateCount];

            foreach (Graph GraphReport in Response.Graphs)
            {
                List<float> MinValues = GraphReport.GetGraphData<float>("Min");
                List<float> MaxValues = GraphReport.GetGraphData<float>("Max");
                // Time vectors hold DateTime ticks, which new DateTime(long) turns back into
                // times. Each graph needs at least one point, or index 0 throws.
                long StartTime = GraphReport.StartTimeVector[0];
                long EndTime = GraphReport.EndTimeVector[0];
                int PointCounter = 0;
         
                bool FlagMin = false;
                bool FlagMax = false;
                bool FlagAreaDetected = false;

                for (; PointCounter < MinValues.Count; PointCounter++)
                {
                    EndTime = GraphReport.EndTimeVector[PointCounter];
                    // Both excursions in one point: a region opens if none is open, and it closes
                    // at this point if only one excursion was seen before.
                    if (MinValues[PointCounter] <= _ButtomLimitValue && MaxValues[PointCounter] >= _ToplimitValue)
                    {
                        if (!FlagMin && !FlagMax)
                        {
                            StartTime = GraphReport.StartTimeVector[PointCounter];
                        }

                        if(FlagMax ^ FlagMin)
                        {
                            FlagAreaDetected = true;
                        }

                        FlagMax = true;
                        FlagMin = true;
                    }
                    else if(MinValues[PointCounter] <= _ButtomLimitValue)
                    {
                        if (!FlagMin && !FlagMax)
                        {
                            StartTime = GraphReport.StartTimeVector[PointCounter];
                        }

                        if (FlagMax)
                        {
                            FlagAreaDetected = true;
                        }
                        FlagMin = true;
                    }
                    else if(MaxValues[PointCounter] >= _ToplimitValue)
                    {
                        if (!FlagMax && !FlagMin)
                        {
                            StartTime = GraphReport.StartTimeVector[PointCounter];
                        }

                        if (FlagMin)
                        {
                            FlagAreaDetected = true;
                        }
                        FlagMax = true;
                    }
                    else if(MinValues[PointCounter] >= _ButtomLimitValue * (1 + _HYSTERESIS /100) && MaxValues[PointCounter] <= _ToplimitValue * (1 - _HYSTERESIS / 100)) 
                    {
                        if (FlagMax || FlagMin) //Check if start find point
                        {
                            FlagAreaDetected = true;
                            // The end is the previous point, because this point is already back in
                            // range. A flag can only be set from an earlier point, so PointCounter
                            // is at least 1 here.
                            EndTime = GraphReport.EndTimeVector[PointCounter - 1];
                        }
                    }

                    if (FlagAreaDetected)
                    {
                        FlagAreaDetected = false;
                        DateTime StartDateTime = new DateTime(StartTime);
                        DateTime EndDateTime = new DateTime(EndTime);

                        

                        if (AddMarginToDetection)
                        {
                            //If there is margin: event in high rese mode might not find
                            InvestigateArea.AddStartTimePoint(StartDateTime - DefaultRequestedMargin);
                            InvestigateArea.AddEndTimePoint(EndDateTime + DefaultRequestedMargin);
                        
                        }
                        else
                        {
                            InvestigateArea.AddStartTimePoint(StartDateTime);
                            InvestigateArea.AddEndTimePoint(EndDateTime);
                               
                        }

                        // The next region's start is preset to the following point; it is
                        // overwritten again when the next region opens.
                        if (MinValues.Count > PointCounter + 1)
                        {
                            StartTime = GraphReport.StartTimeVector[PointCounter + 1];
                        }

                        FlagMax = false;
                        FlagMin = false;
                    }
                }

                // A region still open when the points run out ends at the last point's end.
                if (FlagMax || FlagMin)
                {
                    DateTime StartDateTime = new DateTime(StartTime);
                    DateTime EndDateTime = new DateTime(EndTime);
                    if (AddMarginToDetection)
                    {
                        //If there is margin: event in high rese mode might not find
                        InvestigateArea.AddStartTimePoint(StartDateTime - DefaultRequestedMargin);
                        InvestigateArea.AddEndTimePoint(EndDateTime + DefaultRequestedMargin);
                    }
                    else
                    {
                        InvestigateArea.AddStartTimePoint(StartDateTime);
                        InvestigateArea.AddEndTimePoint(EndDateTime);
                    }

                }
            }
        }
       
        /// <summary>
        /// Coarse-scan request for the current phase over the whole current investigate window,
        /// using the given point spacing.
        /// </summary>
        private FENROBEX.Server.Common.RequestResponse.Node.Graph.GraphRequest DetectDiffIntervals(CodesGroup PrmCode, double ButtomValue, double TopValue, DateTime StartTime, DateTime EndTime, long MaxDurationBetweenPointsInMs)
        {
            return DetectSuspectRegionsByPhase(PrmCode, _CurrentInvestigateStartTime, _CurrentInvestigateEndTime, MaxDurationBetweenPointsInMs);
        }

        /// <summary>
        /// Requests one parameter for the phase at _CurrentStateCount. VN and VNAVG are requested
        /// by bare group name; other groups get a phase suffix, for example V and VCA give "V_V31".
        /// The point count comes from the window length and the spacing.
        /// </summary>
        private FENROBEX.Server.Common.RequestResponse.Node.Graph.GraphRequest DetectSuspectRegionsByPhase(CodesGroup PrmCode, DateTime StartTime,DateTime EndTime, long MaxDurationBetweenPointsInMs)
        {
      
            CodesPhase CurrentPhase = _CurrentNodePhases[_CurrentStateCount];
            List<string> parameters = new List<string>();

            switch (PrmCode)
            {
                case CodesGroup.VN:
                case CodesGroup.VNAVG:
                    parameters.Add(PrmCode.ToString());
                    break;

                default:
                    parameters.Add(PhaseToCode(PrmCode, CurrentPhase));
                    break;
            }
            

            int NumberOfPoints = GetNumberOfPoints(StartTime, EndTime, MaxDurationBetweenPointsInMs);
            FENROBEX.Server.Common.RequestResponse.Node.Graph.GraphRequest RequestPrm = GetGraphsRequestFromNode(StartTime, EndTime, NumberOfPoints, parameters);
           
            return RequestPrm;
        }

        /// <summary>
        /// Groups a sorted index list into runs of consecutive values, each returned as {first,
        /// last}. Example: 3,4,5,9,10 gives {3,5} and {9,10}. The list must not be empty, because
        /// element 0 is read first. When the loop ends, i points at the last element, which closes
        /// the final run.
        /// </summary>
        private List<int[]> GroupIndexs(List<int> SuspectValuesIndex)
        {
            List<int[]> RetSuspect = new List<int[]>();

            int Start = SuspectValuesIndex[0];
            int i = 0;
            for(; i < SuspectValuesIndex.Count -1; i++)
            {
                if(SuspectValuesIndex[i] + 1 != SuspectValuesIndex[i+1])
                {
                    RetSuspect.Add(new int[2]{Start, SuspectValuesIndex[i]});
                    Start = SuspectValuesIndex[i+1];  
                }
            }
            RetSuspect.Add(new int[2]{Start, SuspectValuesIndex[i]});
            return RetSuspect;
        }

        private void FindMaxSuspectsArea(out bool NotAllMaxSuspectFound, List<int> SuspectMinValuesIndex, List<int> SuspectMaxValuesIndex, InvestigateArea ScanSuspectArea, InvestigateArea SuspectArea, List<long> GraphStartTimeVector, List<long> GraphEndTimeVector)
        {
               DateTime StartTime = new DateTime(GraphStartTimeVector[0]);
               DateTime EndTime = new DateTime(GraphEndTimeVector[0]);
               bool FindMax = false;
               NotAllMaxSuspectFound = false;


               for (int i = 0; i < SuspectMaxValuesIndex.Count; i++)
                    {    
                        int index = SuspectMaxValuesIndex[i];
                        DateTime StartTimeForCompare = new DateTime(GraphStartTimeVector[index]);
                        DateTime EndTimeForCompare = new DateTime(GraphEndTimeVector[index]);

                        if ( (SuspectMaxValuesIndex.Count <= (i + 1)) ||(SuspectMaxValuesIndex[i] + 1) != SuspectMaxValuesIndex[i + 1] )
                        {
                            StartTime =  StartTimeForCompare;
                        }

                        if (!FindMax)
                        {
                            //do nothing                
                        }
                        else
                        {
                            if ((SuspectMaxValuesIndex.Count > (i + 1) && (SuspectMaxValuesIndex[i] + 1) != SuspectMaxValuesIndex[i + 1]) || ( SuspectMaxValuesIndex.Count == ( i + 1)))
                            {
                                SuspectArea.AddEndTimePoint(EndTimeForCompare + DEFAULT_MARGIN_FOR_IMPULSE_REQUEST);
                                SuspectArea.AddStartTimePoint(StartTime - DEFAULT_MARGIN_FOR_IMPULSE_REQUEST);
                                
                                FindMax = false;

                                StartTime =  StartTimeForCompare;
                            }
                        }    
                    } 
            
        }

        /// <summary>
        /// Walks the indexes whose min is below the limit. Indexes that are also in the max list
        /// are queued in ScanSuspectArea, padded by DEFAULT_MARGIN_FOR_IMPULSE_REQUEST, and set
        /// NotAllMinSuspectFound.
        /// </summary>
        private void FindMinSuspectsArea(out bool NotAllMinSuspectFound, List<int> SuspectMinValuesIndex, List<int> SuspectMaxValuesIndex, InvestigateArea ScanSuspectArea, InvestigateArea SuspectArea, List<long> GraphStartTimeVector, List<long> GraphEndTimeVector)
        {
            DateTime StartTime = new DateTime(GraphStartTimeVector[0]);
            DateTime EndTime = new DateTime(GraphEndTimeVector[0]);
            bool FindMin = false;
            NotAllMinSuspectFound = false;

             for (int i = 0; i < SuspectMinValuesIndex.Count; i++)
            {
                // Both Min and Max => can contain two different phases 
                int index = SuspectMinValuesIndex[i];
                DateTime StartTimeForCompare = new DateTime(GraphStartTimeVector[index]);
                DateTime EndTimeForCompare = new DateTime(GraphEndTimeVector[index]);

                // List.Contains is a linear search, so this step costs time proportional to the
                // max-index count for every min index.
                if (SuspectMaxValuesIndex.Contains(index)) //if this point is also in Max indxex array
                {
                    DateTime ScanStartTime = new DateTime(GraphStartTimeVector[index]);
                    ScanSuspectArea.AddStartTimePoint(ScanStartTime - DEFAULT_MARGIN_FOR_IMPULSE_REQUEST);
                    DateTime ScanEndTime = new DateTime(GraphEndTimeVector[index]);
                    ScanSuspectArea.AddEndTimePoint(ScanEndTime + DEFAULT_MARGIN_FOR_IMPULSE_REQUEST);
                    NotAllMinSuspectFound = true;
                }
                else
                {
                    if ((SuspectMinValuesIndex.Count <= (i + 1)) || (SuspectMinValuesIndex[i] + 1) != SuspectMinValuesIndex[i + 1])
                    {
                        StartTime = StartTimeForCompare;
                    }

                    FindMin = true; //There are values that are ONLY smaller then ButtomLimit

                }
                
                if (FindMin)
                {
                    // An entry is added to SuspectArea when i ends a run of consecutive indexes,
                    // meaning it is the last index or the next index is not i+1. The entry is
                    // padded by the impulse margin on both sides.
                    if ((SuspectMinValuesIndex.Count > (i + 1) && (SuspectMinValuesIndex[i] + 1) != SuspectMinValuesIndex[i + 1]) || (SuspectMinValuesIndex.Count == (i + 1)))
                    {
                        SuspectArea.AddEndTimePoint(EndTimeForCompare + DEFAULT_MARGIN_FOR_IMPULSE_REQUEST);
                        SuspectArea.AddStartTimePoint(StartTime - DEFAULT_MARGIN_FOR_IMPULSE_REQUEST);
                        FindMin = false;
                        StartTime = StartTimeForCompare;
                    }
                }   
            }  
        }

        /// <summary>
        /// Returns the indexes whose min is strictly below ButtomValue; a value equal to the limit
        /// is not included.
        /// </summary>
        private List<int> DetectMinSuspectIndex(List<float> MinValues, float ButtomValue)
        {
            List<int> SuspectMinValuesIndex = new List<int>();

            for (int i = 0; i < MinValues.Count; i++)
            {
                if (MinValues[i] < ButtomValue)
                {
                    SuspectMinValuesIndex.Add(i);
                }
            }

            return SuspectMinValuesIndex;
        }
        /// <summary>
        /// Returns the indexes whose max is strictly above TopValue; a value equal to the limit is
        /// not included.
        /// </summary>
        private List<int> DetectMaxSuspectIndex(List<float> MaxValues, float TopValue)
        {
            List<int> SuspectMaxValuesIndex = new List<int>();

            for (int i = 0; i < MaxValues.Count; i++)
            {
                if (MaxValues[i] > TopValue)
                {
                    SuspectMaxValuesIndex.Add(i);

                }
            }

            return SuspectMaxValuesIndex;
        }   
       
        /// <summary>
        /// Sends a single graph request straight to a node and waits for the result. It throws if
        /// no response items come back. If the first item's data is not a GraphResponse, the cast
        /// throws InvalidCastException.
        /// </summary>
        private GraphResponse GetGraphResponse(GraphRequest Request, FENROBEXNode Node)
        {
           RequestItem request = new RequestItem();
           request.TargetComponents.Add(Node.PhysicalName);
           request.RequestData = Request;
           
           FENROBEXRequest requestGroup = new FENROBEXRequest();
           requestGroup.RequestItems.Add(request);

           FENROBEXResponse response = Node.FENROBEXRequest(requestGroup);

           if (response.ResponseItems.Count == 0)
           {
               throw new Exception("No ResponseItems returned");
           }

           return (GraphResponse)response.ResponseItems[0].ResponseData;
        }

        /// <summary>
        /// Builds a GraphRequest over the given window. CodeFactory expands each name, uppercased,
        /// into one or more ParameterCode entries. A name it cannot parse throws ArgumentException.
        /// For names starting with IO_DIGITALINPUT, FLICKERING or WAVE, only codes with the
        /// STATISTICS attribute are added; for all other names every code is added.
        /// </summary>
        private FENROBEX.Server.Common.RequestResponse.Node.Graph.GraphRequest GetGraphsRequestFromNode(DateTime StartTime, DateTime EndTime, int NumberOfPoints, List<string> Parameters, int EnergyEventTimeRange = 0, bool IsTimeVectorsNeeded = true)
        {
            GraphRequest graphRequest = new GraphRequest(Guid.Empty);

            //We ceate wave request to ask for instants values of Voltage. 
            graphRequest.StartTime = StartTime;
            graphRequest.EndTime = EndTime;
            graphRequest.NumberOfPoints = NumberOfPoints;
            graphRequest.GenerateTimeVector = true;
            graphRequest.GenerateStatistics = false;
            // This later assignment decides GenerateTimeVector. The default of true matters
            // because SuspectAreasDetected reads StartTimeVector and EndTimeVector.
            graphRequest.GenerateTimeVector = IsTimeVectorsNeeded;
            graphRequest.CompressionType = CompressionType.None;
            graphRequest.EnergyEventTimeRange = EnergyEventTimeRange;
            
            foreach (string str in Parameters)
            {
                List<ParameterCode> parameter = CodeFactory.GenerateNewCodeItem(str.ToUpper()); 

                if (parameter.Count == 0)
                    throw new ArgumentException("Ilegal code " + str);

                if (str.StartsWith("IO_DIGITALINPUT") || str.StartsWith("FLICKERING"))
                {
                    foreach (ParameterCode code in parameter)
                    {
                        if (code.ParameterAttribute == CodesAttribute.STATISTICS)
                            graphRequest.CodesCollection.AddNewCode(code);
                    }
                    continue;
                }

                if (str.StartsWith("WAVE"))
                {
                    foreach (ParameterCode code in parameter)
                    {
                        if (code.ParameterAttribute == CodesAttribute.STATISTICS)
                            graphRequest.CodesCollection.AddNewCode(code);
                    }
                    continue;
                }


                foreach (ParameterCode code in parameter)
                {
                    graphRequest.CodesCollection.AddNewCode(code);
                }


            }


            return graphRequest;
        }
               
        /// <summary>
        /// Appends the node's channel suffix for a phase: Va → _V1, VAB → _V12, Vb → _V2, VBC →
        /// _V23, Vc → _V3, VCA → _V31. Any other phase throws ArgumentException.
        /// </summary>
        private string PhaseToCode(CodesGroup Code, CodesPhase Phase)
        {
            string retStr = Code.ToString();

            switch (Phase)
            {
                case CodesPhase.Va:
                    return retStr + "_V1";
                case CodesPhase.VAB:
                    return retStr + "_V12";
                case CodesPhase.Vb:
                    return retStr + "_V2";
                case CodesPhase.VBC:
                    return retStr + "_V23";
                case CodesPhase.Vc:
                    return retStr + "_V3";
                case CodesPhase.VCA:
                    return retStr + "_V31";

            }

            throw new ArgumentException("Not Supporrted Exception");
        }

        /// <summary>
        /// Reverses PhaseToCode by substring search. The two-digit suffixes are tested first
        /// because a code such as "V_V12" also contains "V1" and would otherwise map to Va.
        /// </summary>
        private CodesPhase CodeToPhase(string Code)
        {
            if (Code.Contains("V12"))
            {
                return CodesPhase.VAB;
            }

             if (Code.Contains("V23"))
            {
                return CodesPhase.VBC;
            }

             if (Code.Contains("V31"))
            {
                return CodesPhase.VCA;
            }
             if (Code.Contains("V1"))
            {
                return CodesPhase.Va;
            }

             if (Code.Contains("V2"))
            {
                return CodesPhase.Vb;
            }

             if (Code.Contains("V3"))
            {
                return CodesPhase.Vc;
            }
             throw new ArgumentException("Not Supported Phase");
        }
           
        /// <summary>
        /// Point count = window length in ms / spacing, clamped to 1…MAX_NUMBER_OF_POINTS. Example:
        /// one hour at 50 ms gives 72,000, clamped to 50,000. A 20 ms window at 50 ms gives 0,
        /// raised to 1.
        /// </summary>
        private int GetNumberOfPoints(DateTime StartTime, DateTime EndTime, long MaxDurationBetweenPointsInMs)
        {
            int retVal = 0;

            retVal = (int)(TimeSpan.FromTicks(EndTime.Ticks - StartTime.Ticks).TotalMilliseconds / MaxDurationBetweenPointsInMs);
            
            if (retVal > MAX_NUMBER_OF_POINTS)
            {
                return retVal = MAX_NUMBER_OF_POINTS;
            }
            
            if (retVal == 0)
            {
                retVal = 1;
            }

            return retVal;
        }

        /// <summary>
        /// Counts whole 10-minute intervals in a tick range, capped at MAX_NUMBER_OF_POINTS.
        /// Example: 65 minutes gives 6. Unlike GetNumberOfPoints, it can return 0.
        /// </summary>
        private int GetNumberOfPointesForTenMin(long StartTime, long EndTime)
        {
            TimeSpan diffrent = TimeSpan.FromTicks(EndTime - StartTime);
            int RetVal = (int)(diffrent.TotalMilliseconds / TimeSpan.FromMinutes(10).TotalMilliseconds);
            if (RetVal < MAX_NUMBER_OF_POINTS)
            {
                return RetVal;
            }
            else
            {
                return MAX_NUMBER_OF_POINTS;
            }
        }
       
        /// <summary>
        /// Takes the largest absolute sample, divides it by √3 to get the nominal value, and
        /// returns WAVEFORM_IMPULSE_THRESHOLD_PRECENT percent of it as the threshold. Example: a
        /// peak of 565.7 gives a nominal of 326.6 and a threshold of 32.66.
        /// </summary>
        private void GetWaveThreshold(List<float> WaveData, out float NominalVale, out float ThresholdValue)
        {
            float MaxValue = float.MinValue;
            foreach (float SingleValue in WaveData)
            {
                float tempValue = (float)((float)SingleValue);

                float AbsTempValue = Math.Abs(tempValue);

                if (AbsTempValue > MaxValue)
                {
                    MaxValue = AbsTempValue;
                }
            }

            MaxValue = MaxValue / (float)Math.Sqrt(3);
            NominalVale = MaxValue;
            ThresholdValue = (WAVEFORM_IMPULSE_THRESHOLD_PRECENT / 100f) * NominalVale;
        }

        /// <summary>
        /// Returns the graph's nominal value for a phase-to-neutral phase or VN. Line-to-line
        /// phases throw ArgumentException.
        /// </summary>
        private float GetNominalValue(Graph graph, CodesPhase phase)
        {
            switch (phase)
            {
                case CodesPhase.Va:
                    return graph.NominalValues.NominalV1;
                case CodesPhase.Vb:
                    return graph.NominalValues.NominalV2;
                case CodesPhase.Vc:
                    return graph.NominalValues.NominalV3;
                case CodesPhase.VN:
                    return graph.NominalValues.NominalVN;
                default:
                    throw new ArgumentException("Not Supported Phase : " + phase.ToString());
            }
        }

        /// <summary>
        /// Linear search from WaveCounter for the first time at or after StartTime; returns -1 if
        /// none is found. Example: times 10, 20, 30 with StartTime 15 and WaveCounter 0 give 1. It
        /// throws for an empty vector or for a WaveCounter beyond the end.
        /// </summary>
        private int FindIndexInArray(List<long> Time, long StartTime, int WaveCounter)
        {
            if (Time.Count == 0)
            {
                throw new ArgumentException("Time Vector must be bigger than 0");
            }

            if (WaveCounter >= Time.Count)
            {
                throw new ArgumentException("Counter must be less than Time Vector size");
            }

            int WaveTimeCounter = WaveCounter;
            long TimePrm = StartTime;

            for (; WaveTimeCounter < Time.Count && Time[WaveTimeCounter] < TimePrm; WaveTimeCounter++) ;

            // There is no wave !!!
            if (WaveTimeCounter >= Time.Count || Time[WaveTimeCounter] < TimePrm)
            {
                return -1;
            }
            else
            {
                return WaveTimeCounter;
            }
        }

        /// <summary>
        /// Maps each phase-to-neutral phase to a different single bit (1, 2, 4); any other phase
        /// throws.
        /// </summary>
        private byte PhaseToByte(CodesPhase Phase)
        {
            switch (Phase)
            {
                case CodesPhase.Va:
                    return 1;
                
                case CodesPhase.Vb:
                    return 2;

                case CodesPhase.Vc:
                    return 4;

                default:
                    throw new ArgumentException("Not suppoerted phase");
            }
        }  
        #endregion

        #region SUB CLASS

        private enum ParameterDataType { Vpcc = 1, Ppcc, Qpcc, Vcomp, Qcomp };
        /// <summary>
        /// Only equality is tested on these values. Their numbering does not follow the run order:
        /// the low-resolution scan runs before the high-resolution one.
        /// </summary>
        private enum StateType
        {
            None = 1, FindTopology, DetectInterstingRegionsHighRes, DetectInterstingRegionsLowRes,
            DetectLVRTRegions, MergeAreas, ProcessFinish, ReportData, CreateReport
        };
        private enum SeverityCriteria
        {
            LongestDuration = 1, LowestVoltageReached, BiggestDeviation
        }
        /// <summary>
        /// Holds the regions for one phase as two parallel lists, where start i and end i form one
        /// region. Callers must add a start and an end together to keep the lists aligned. The
        /// properties return the live lists, so holders of those references see later changes and
        /// ClearTimeVectors.
        /// </summary>
        public class InvestigateArea
        {
            private CodesPhase _Phase;
            private List<DateTime> _StartTime;
            private List<DateTime> _EndTime;

            private float _TenMinAvgValue;
            private float _NominalValue;

            public InvestigateArea(CodesPhase Phase)
            {
                _Phase = Phase;
                _StartTime = new List<DateTime>();
                _EndTime = new List<DateTime>();    
            }

            public CodesPhase Phase
            {
                get { return _Phase; }
                set { _Phase = value; }
            }
            public List<DateTime> StartTime
            {
                get { return _StartTime; }
                set { _StartTime = value; }
            }

            public List<DateTime> EndTime
            {
                get { return _EndTime; }
                set { _EndTime = value; }
            }

            public void AddStartTimePoint(DateTime StartPoint)
            {
                _StartTime.Add(StartPoint);
            }

            public void AddEndTimePoint(DateTime EndPoint)
            {
                _EndTime.Add(EndPoint);
            }

            public void ClearTimeVectors()
            {
                _StartTime.Clear();
                _EndTime.Clear();
            }
        }

        public class LVRTGridPoint
        {
            public long StartTime { get; private set; }

            /// <summary>
            /// point value
            /// </summary>
            public double Value { get; private set; }

            /// <summary>
            /// Shared sentinel returned when a lookup finds no point; it is compared through
            /// IsEmpty.
            /// </summary>
            public static readonly LVRTGridPoint Emtpy = new LVRTGridPoint();

            public LVRTGridPoint()
            {
                StartTime = long.MinValue;
                Value = double.NaN;
            }

            public LVRTGridPoint(long startTime, double val)
            {
                StartTime = startTime;
                Value = val;
            }

            public bool IsEmpty()
            {
                // Both fields must match the sentinel. NaN never equals itself, so double.IsNaN is
                // used instead of ==.
                if (StartTime == long.MinValue && double.IsNaN(Value))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// An ordered list of grid points; the lookups assume StartTime ascends from one point to
        /// the next.
        /// </summary>
        public class LVRTGridPointsCollection
        {
            List<LVRTGridPoint> PointsCollection;


            public LVRTGridPointsCollection(int Size = 0)
            {
                PointsCollection = new List<LVRTGridPoint>(Size);
            }

            public LVRTGridPointsCollection(List<LVRTGridPoint> Collection)
            {
                PointsCollection = new List<LVRTGridPoint>(Collection);
            }

            public List<LVRTGridPoint> Items { get { return PointsCollection; } }

            /// <summary>
            /// Return point that contains requestedPoint
            /// </summary>
            public LVRTGridPoint GetContainsPoint(long StartTime)
            {
                if (PointsCollection.Count < 1)
                {
                    return LVRTGridPoint.Emtpy;
                }

                for (int PointIndex = 0; PointIndex < PointsCollection.Count - 1; PointIndex++)
                {

                    if (PointsCollection[PointIndex].StartTime <= StartTime && PointsCollection[PointIndex + 1].StartTime > StartTime)
                    {
                        return PointsCollection[PointIndex];
                    }
                }

                //Return last point
                return PointsCollection[PointsCollection.Count - 1];
            }

            /// <summary>
            /// Return last time-staring-point that has lower value than StartTime 
            /// </summary>
            public int GetPointIndex(long StartTime)
            {
                if (PointsCollection.Count < 1)
                {
                    return 0;
                }

                for (int PointIndex = 0; PointIndex < PointsCollection.Count - 1; PointIndex++)
                {

                    if (PointsCollection[PointIndex].StartTime <= StartTime && PointsCollection[PointIndex + 1].StartTime > StartTime)
                    {
                        return PointIndex;
                    }
                }

                //Return last point
                return PointsCollection.Count;
            }

            /// <summary>
            /// Out-of-range indexes return the empty point instead of throwing; a negative index
            /// still throws.
            /// </summary>
            public LVRTGridPoint GetPoint(int Index)
            {
                if (PointsCollection.Count < Index + 1)
                {
                    return LVRTGridPoint.Emtpy;
                }

                return PointsCollection[Index];
            }

            public void Add(LVRTGridPoint Point)
            {
                PointsCollection.Add(Point);
            }

            public int Count { get { return PointsCollection.Count; } }

        }

        /// <summary>
        /// Items and EventCollection return the same list. Sort uses InterstingEvent's default
        /// comparison.
        /// </summary>
        public class InterestingEvnetCollection
        {
            public List<InterstingEvent> EventCollection { get; private set; }
            public InterestingEvnetCollection()
            {
                EventCollection = new List<InterstingEvent>();
            }
            public void AddEvent(InterstingEvent Event)
            {
                EventCollection.Add(Event);
            }
            public void Sort()
            {
                EventCollection.Sort();
            }
            public List<InterstingEvent> Items { get { return EventCollection; } }

        }
        #endregion
    }
}
