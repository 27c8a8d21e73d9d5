/*
 * Manages the server's power quality compliance definitions and runs compliance evaluations over
 * measured data held by local components. A map of ComplianceData keyed by name is filled by Init,
 * changed by AddCompliance, RemoveCompliance and LoadComplianceFromFile, and read by most methods,
 * alongside a parallel map of parameter descriptions. A calculation first lines up evaluation end
 * times with the definition's sync time since midnight, its sliding window and the component's GMT
 * offset. PowerQualityEngine.CheckCompliance, or a no-data placeholder builder, then produces a
 * ComplianceSummary that is serialized to XML and returned, or compressed and stored on the
 * component. A periodic operation, registered in the constructor and run from OnStart, drives
 * real-time calculation, while client requests and historical recalculation call the public
 * methods directly.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.Data;
using FENROBEX.PowerQuality.AdditionalInfo;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.PowerQuality.Priredor.Results;
using FENROBEX.PowerQuality.Priredor.Rules;
using FENROBEX.PowerQuality;
using FENROBEX.PQZxml;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.Common.Log;
using FENROBEX.Server.Common.PowerQuality;
using FENROBEX.Server.Components;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.EventsDetection;
using FENROBEX.Server.Managers.HistoryCalc;
using FENROBEX.Server.Managers.HistoryCalc.Enums;
using FENROBEX.Service;
using TelroLor;
using System;
using System.Threading.Tasks;
using System.Timers;

using FENROBEX.Compression.Deflate;

namespace FENROBEX.Server.Managers.Compliance
{
    /// <summary>
    /// Double-checked singleton built on FENROBEXService. Every lookup by name goes through
    /// _complianceNameToComplianceObjMap, so a definition must be loaded under that exact key
    /// before any method that names it is called. Callers include client and report requests, the
    /// periodic real-time pass and the historical file path.
    /// </summary>
    public class FENROBEXComplianceManager : FENROBEXService
    {
        /// <summary>
        /// Caps how many sliding-window evaluations one synchronized report may hold when
        /// isBuildReportForEachEvaluation is false. GetFullSummaryComplianceInTimeRangeForMsrPoint
        /// counts the slots in a dry run and returns TooManyCompliance before calculating anything,
        /// so a range with 61 slots yields an empty list.
        /// </summary>
        private const int MAX_NUM_OF_COMPLIANCE_IN_REPORT = 60;

        /// <summary>
        /// GetAutoCompliance uses these codes as keys into the definition map. The EN50160 code is
        /// also its fallback when the code picked for the location is not loaded.
        /// </summary>
        private const string    EN50160_COMPLIANCE_CODE = "EN50160";
        private const string    GOST_COMPLIANCE_CODE    = "GOST";
        private const string    IEEE_519                = "IEEE519";
        private const string    NRS_COMPLIANCE_CODE     = "NRS"; // NRS 048-2
        private const string    FOL_COMPLIANCE_CODE     = "FOL";

        /// <summary>
        /// When a recalc selection list contains this marker,
        /// GetComponentComplianceMeasurePointAndTimeListForFiles ignores the explicit names. It
        /// reads the component's CompliancesToCalculate configuration instead.
        /// </summary>
        internal const string   CALC_ALL_SELECTED_COMPLIANCE = "##";

        /// <summary>
        /// Operation ID shared by the constructor, which registers ComplianceOpp under it, and
        /// OnStart, which runs it. The value 0 is the only member.
        /// </summary>
        private enum FENROBEXComplianceManagerOperation {ComplianceCalc = 0};

        /// <summary>
        /// Period handed to AddOperation for ComplianceOpp, so each real-time pass is started on a
        /// ten-second schedule by the base service.
        /// </summary>
        private readonly PQZTimeSpan PERIODIC_TIME_FOR_COMPLIANCE_CALC           = PQZTimeSpan.FromSeconds(10);
        private readonly PQZTimeSpan END_TIME_INTERVAL_SINCE_DELAY_FOR_CALC_COMPLIANCE = PQZTimeSpan.FromHours(2);
        /// <summary>
        /// Definition name to loaded definition. The field stays null until Init assigns it, which
        /// is why GetAllAvailableCompliances, the chapter listings and ComplianceOpp test for null.
        /// Keys may be file names or configuration names and are not required to equal
        /// ComplianceData.ComplianceCode.
        /// </summary>
        private Dictionary<string, ComplianceData> _complianceNameToComplianceObjMap;
        /// <summary>
        /// Per-definition map from parameter code to nominal-range descriptions, served by
        /// GetCompliancePrmsDescMap. Only Init and LoadComplianceFromFile write to it;
        /// AddCompliance and RemoveCompliance leave it unchanged.
        /// </summary>
        private CompliancePrmDescription _compliancePrmDescription;
        /// <summary>
        /// Set while ComplianceOpp is working. A tick that arrives before the previous pass has
        /// finished then returns at once instead of starting a second pass; the finally block
        /// clears it even when the pass throws.
        /// </summary>
        private bool _CurrentlyCalcCompliance;

        /// <summary>
        /// Private so that Instance is the only way to obtain the manager. Registers the periodic
        /// operation here, but it does not run until OnStart.
        /// </summary>
        private FENROBEXComplianceManager()
            : base(FENROBEXServiceType.FENROBEXComplianceManager.ToString())
        {
            // Created empty here so Init and LoadComplianceFromFile can clear and fill its inner
            // map without a null check.
            _compliancePrmDescription = new CompliancePrmDescription();

            AddOperation((int)FENROBEXComplianceManagerOperation.ComplianceCalc, ComplianceOpp, PERIODIC_TIME_FOR_COMPLIANCE_CALC, false);
        }

        public string RegionName
        {
            get;
            set;
        }

        public Dictionary<string, ComplianceData> SpecialComplianceNameToComplianceMap
        {
            get;
            set;
        }

        // Singleton Instance with double-lock
        private static volatile FENROBEXComplianceManager instance = null;
        private static object _Lock = new Object();
        public static FENROBEXComplianceManager Instance
        {
            get
            {
                // The first test skips the lock once the instance exists. The volatile field makes
                // a completed assignment visible to threads that take this lock-free path.
                if (instance == null)
                {
                    lock (_Lock)
                    {
                        // The second test inside the lock stops two threads that both saw null
                        // from each building a manager.
                        if (instance == null)
                        {
                            instance = new FENROBEXComplianceManager();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Replaces the definition map with the configuration manager's dictionary and rebuilds the
        /// description map from it. Each definition gets one ComplianceTypePrmsDesc that maps every
        /// parameter code to its NominalRangeToDescriptionInfoMap. Must run before other members
        /// that read the map, since the map is null until then.
        /// </summary>
        public override void Init()
        {
            try
            {
                // The dictionary returned by the configuration manager is used directly, so
                // AddCompliance and RemoveCompliance later change that same object.
                _complianceNameToComplianceObjMap = FENROBEXConfigurationManager.Instance.GetComplianceNameToComplianceObjDictionary();

                // Clearing first lets Init run again without Add throwing on keys from an earlier
                // run.
                _compliancePrmDescription.ComplianceTypeToPrmDescMap.Clear();
                foreach (KeyValuePair<string, ComplianceData> pair in _complianceNameToComplianceObjMap)
                {
                    string complianceType = pair.Key;
                    ComplianceTypePrmsDesc complianceTypePrmsDesc = new ComplianceTypePrmsDesc();
                    _compliancePrmDescription.ComplianceTypeToPrmDescMap.Add(complianceType, complianceTypePrmsDesc);
                    for (int i = 0; i < pair.Value.ComplianceParamList.Count; i++)
                    {
                        ComplianceParam compParam = pair.Value.ComplianceParamList[i];
                        // Two parameters with the same code in one definition make Add throw. The
                        // catch below then abandons the rebuild, so only definitions handled
                        // earlier in the loop have descriptions.
                        complianceTypePrmsDesc.PrmCodeToNominalRangeDescriptionMap.Add(compParam.ComplianceParamCode, compParam.NominalRangeToDescriptionInfoMap);
                    }
                }
            }
            catch (Exception)
            {
                // Failures are swallowed. If the fetch itself threw, the definition map keeps its
                // previous value (null on first use); if a later step threw, the new map stays but
                // the description map is only partly filled.
                return;
            }
        }

        public override bool IsManagerCanRunWithoutLicense
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Copies a definition known to the configuration manager into the local map and returns
        /// true, or returns false when the configuration manager does not know the name. A name
        /// already loaded makes Dictionary.Add throw ArgumentException rather than return false.
        /// </summary>
        public bool AddCompliance(string complianceName)
        {
            ComplianceData complianceData;
            if (FENROBEXConfigurationManager.Instance.TryGetComplianceClass(complianceName, out complianceData))
            {
                _complianceNameToComplianceObjMap.Add(complianceName, complianceData);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns Dictionary.Remove's result, so false means the name was not loaded. The
        /// description map keeps its entry for the name.
        /// </summary>
        public bool RemoveCompliance(string complianceName)
        {
            return _complianceNameToComplianceObjMap.Remove(complianceName);
        }

        /// <summary>
        /// Returns the evaluation period in TicksTelroLor units, the same unit the time-range
        /// methods here take as long arguments. Unknown names throw ErrorException with
        /// CMP_ComplianceNotExists, while several other lookups throw a plain Exception.
        /// </summary>
        public long GetComplianceEvaluationPeriod(FENROBEXPhysicalComponent comp, string complianceType)
        {
            ComplianceData complianceData;
            if (_complianceNameToComplianceObjMap.TryGetValue(complianceType, out complianceData))
            {
                long evaluationPeriodTicks = complianceData.EvaluationPeriod.TicksTelroLor;
                return evaluationPeriodTicks;
            }
            else
            {
                throw new ErrorException(PQZStatus.CMP_ComplianceNotExists, "The compliance type do not exist in server!");
            }
        }

        /// <summary>
        /// isReport selects AdditionalReportInfo, otherwise AdditionalClientInfo. Both go through
        /// the same serializer with the same flag, so the two outputs differ only in content.
        /// Unknown names throw ErrorException.
        /// </summary>
        public string GetComplianceAdditionalInfo(string complianceType, bool isReport)
        {
            ComplianceData complianceData;
            if (_complianceNameToComplianceObjMap.TryGetValue(complianceType, out complianceData))
            {
                string returnXML;
                if (isReport)
                {
                    returnXML = ComplianceAdditionalConfUtility.GetXMLComplianceString(complianceData.AdditionalReportInfo, true);
                }
                else
                {
                    returnXML = ComplianceAdditionalConfUtility.GetXMLComplianceString(complianceData.AdditionalClientInfo, true);
                }

                return returnXML;
            }
            else
            {
                throw new ErrorException(PQZStatus.CMP_ComplianceNotExists, "The compliance type do not exist in server!");
            }
        }

        public bool TryGetLastComplianceInMsrPoint( FENROBEXLocalComponent comp, string complianceType, uint sourceID,
                                                    uint networkID, uint feederID, out PQZDateTime startTime, out ComplianceResultEnum complianceRes)
        {
            // Both outputs are given their no-data values first so they are defined when the
            // method returns false.
            startTime = PQZDateTime.MinValue;

            complianceRes = ComplianceResultEnum.NoData;
            // A null string means the component holds no stored summary for this type at the
            // point. Only the general-result chapter of a non-null string is parsed, which is
            // enough for the start time and overall result.
            string compSummaryString = comp.GetLastComplianceInMsrPoint(complianceType, sourceID, feederID, networkID);
            if (compSummaryString != null)
            {
                ComplianceSummary compSummary = PowerQualityUtility.ParseComplianceOnlyChapterStringForGeneralComplianceResult(compSummaryString);
                startTime      = compSummary.StartComplianceTime;
                complianceRes = compSummary.Result;

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Works in two passes. First it groups the latest stored summary of every point by its
        /// time range, from start to start plus the sliding window. Then it asks the component once
        /// per distinct range for the relevant summaries of that group's points and concatenates
        /// the replies. For example, three points whose last evaluation covered the same day
        /// produce one GetLastRelevantComplianceInTimeRange call with a three-item list.
        /// </summary>
        public List<string> GetLastComplianceInAllMsrPoint(FENROBEXLocalComponent comp)
        {
              List<string> complianceSummaryZipList = new List<string>();

              Dictionary<TimeRangeInTicks, List<ComplianceAndMeasurePoint>> timeRangeInTicksToComplianceAndMeasurePointListMap = new Dictionary<TimeRangeInTicks, List<ComplianceAndMeasurePoint>>();
             
              List<string> complianceZipStringContainer = comp.GetLastComplianceInAllMsrPoint();
              for (int i = 0; i < complianceZipStringContainer.Count; i++)
              {
                  ComplianceSummary compSummary = PowerQualityUtility.ParseComplianceOnlyChapterStringForGeneralComplianceResult(complianceZipStringContainer[i]);;
                  PQZDateTime startTime   = compSummary.StartComplianceTime;
                  // The end is derived from the stored start plus the stored sliding window, not
                  // read from the stored end time, so the grouping key depends on that window.
                  PQZDateTime endTime     = compSummary.StartComplianceTime + compSummary.SlidingWindow;

                  TimeRangeInTicks timeRangeInTicks = new TimeRangeInTicks(startTime.TicksTelroLor, endTime.TicksTelroLor);
                  List<ComplianceAndMeasurePoint> complianceAndMeasurePointListOnlySameTimeRange;
                  // Points share a group only when their TimeRangeInTicks keys compare equal under
                  // that type's equality.
                  if (timeRangeInTicksToComplianceAndMeasurePointListMap.TryGetValue(timeRangeInTicks, out complianceAndMeasurePointListOnlySameTimeRange) == false)
                  {
                      complianceAndMeasurePointListOnlySameTimeRange = new List<ComplianceAndMeasurePoint>();
                      timeRangeInTicksToComplianceAndMeasurePointListMap.Add(timeRangeInTicks, complianceAndMeasurePointListOnlySameTimeRange);
                  }
                  ComplianceAndMeasurePoint compAndMsrPoint = new ComplianceAndMeasurePoint(compSummary.Source, compSummary.Feeder, compSummary.Network, compSummary.ComplianceName);
                  complianceAndMeasurePointListOnlySameTimeRange.Add(compAndMsrPoint);
              }
              foreach (KeyValuePair<TimeRangeInTicks, List<ComplianceAndMeasurePoint>> pair in timeRangeInTicksToComplianceAndMeasurePointListMap)
              {
                  TimeRangeInTicks timeRangeInTicks = pair.Key;
                  long startTime  = timeRangeInTicks.StartTime;
                  long endTime    = timeRangeInTicks.EndTime;

                  List<ComplianceAndMeasurePoint> complianceAndMeasurePointList = pair.Value;

                  // One component query per distinct range. The output order follows the
                  // dictionary's enumeration of ranges, then the component's order within each
                  // range.
                  List<string> complianceZipStringContainerInTimeRange = comp.GetLastRelevantComplianceInTimeRange(startTime, endTime, complianceAndMeasurePointList);
                  foreach(string complianceString in complianceZipStringContainerInTimeRange)
                  {
                      complianceSummaryZipList.Add(complianceString);
                  }
              }

              return complianceSummaryZipList;
        }

        /// <summary>
        /// Returns full-summary XML for one evaluation at a point. A stored, compressed summary for
        /// exactly this start and end is preferred; only when none exists is the evaluation run
        /// now. Both paths attach chart data before serializing, so callers get the same XML shape
        /// either way. The fresh result is not written back to the component here.
        /// </summary>
        public string GetComplianceInExactTimeForMsrPoint(FENROBEXLocalComponent comp, string complianceName, long complianceStartTime, long complianceEndTime, uint sourceID, uint networkID, uint feederID, bool isNominalAndTopologyAlreadyExist, double networkNominal, byte topology, ConfigurationParameterAndValue timeShiftConfig)
        {
            string           returnXML;
            byte[] complianceSummaryZip;
            ComplianceData   complianceClass;

            if (_complianceNameToComplianceObjMap.TryGetValue(complianceName, out complianceClass))
            {
                // The stored lookup matches the exact start and end ticks, so a range off by a
                // single tick misses and is calculated afresh.
                if (comp.TryGetComplianceInExactTimeRangeInMeasurePoint(complianceName,
                                                                        complianceStartTime, complianceEndTime,
                                                                        sourceID, networkID, feederID,
                                                                        out complianceSummaryZip) == false)
                {
                    // The client flag, nominal and topology are passed through. When the flag is
                    // set, RunComplianceOnComponent evaluates with the client values and flags the
                    // summary if they differ from the configured ones.
                    ComplianceSummary compSummary = RunComplianceOnComponent(   comp, complianceName, sourceID, networkID, feederID,
                                                                                complianceStartTime, complianceEndTime, isNominalAndTopologyAlreadyExist,
                                                                                networkNominal, topology, timeShiftConfig);

                    AddChartSummaryToCompliance(complianceClass, compSummary);

                    returnXML = PowerQualityUtility.GetXMLComplianceFullSummaryString(compSummary, true);                         
                }
                else
                {
                    returnXML = AddChartToCompressComplianceSummary(complianceSummaryZip, complianceClass);
                }
            }
            else
            {
                throw new Exception("The type of compliance does not exist in server!");
            }

            return returnXML;
        }

        /// <summary>
        /// Inflates the stored bytes with DeflateCompression, parses the full summary, attaches
        /// charts and serializes it again. A stored result therefore leaves
        /// GetComplianceInExactTimeForMsrPoint in the same form as a fresh one.
        /// </summary>
        private string AddChartToCompressComplianceSummary(byte[] complianceSummary, ComplianceData complianceClass)
        {
            ComplianceSummary compSummary = PowerQualityUtility.ParseComplianceFullSummaryString(DeflateCompression.UnZipStr(complianceSummary));
            AddChartSummaryToCompliance(complianceClass, compSummary);

            return PowerQualityUtility.GetXMLComplianceFullSummaryString(compSummary, true);
        }

        /// <summary>
        /// Hands out the task code and version of a loaded definition. Unknown names throw before
        /// either output is assigned.
        /// </summary>
        public void GetTaskData(string complianceType, out string taskCode, out Version taskVersion)
        {
            ComplianceData complianceClass;
            if (_complianceNameToComplianceObjMap.TryGetValue(complianceType, out complianceClass) == false)
            {
                throw new Exception("The type of compliance does not exist in server!");
            }

            taskCode    = complianceClass.TaskCode;
            taskVersion = complianceClass.TaskVersion;
        }

        /// <summary>
        /// Fills chart information into each parameter summary of a full summary, in place.
        /// Statistic summaries get charts built from their rule summaries, the summary's topology
        /// and its feeder, network and source. Event summaries get the parameter's general charts.
        /// If no definition parameter carries a summary's code, First throws
        /// InvalidOperationException and later summaries stay without charts.
        /// </summary>
        private static void AddChartSummaryToCompliance(ComplianceData complianceClass, ComplianceSummary complianceFullSummary)
        {
            for (int i = 0; i < complianceFullSummary.ParamsSummaryList.Count; i++)
            {
                ComplianceBaseParamSummary complianceBaseParamSummary                   = complianceFullSummary.ParamsSummaryList[i];
                ComplianceParam            complianceParam                              = null;
                // Fast path for summaries that follow definition order. For example, summary item
                // 2 whose code matches definition item 2 skips the linear search; any mismatch
                // falls back to searching by code.
                if (i < complianceClass.ComplianceParamList.Count &&
                    complianceClass.ComplianceParamList[i].ComplianceParamCode == complianceBaseParamSummary.ParamCode)
                {
                    complianceParam = complianceClass.ComplianceParamList[i];
                }
                else
                {
                    // search the param
                    complianceParam = complianceClass.ComplianceParamList.Where(prm => prm.ComplianceParamCode == complianceBaseParamSummary.ParamCode).First();
                }
                List<UIElementSummaryInfo> chartList;
                // Statistic and event summaries get their charts; any other summary gets none.
                if (complianceBaseParamSummary is ComplianceStatisticParamSummary)
                {
                    ComplianceStatisticParamSummary complianceStatisticParamSummary = complianceBaseParamSummary as ComplianceStatisticParamSummary;
                    PowerQualityEngine.BuildChartSummary(complianceFullSummary.ComplianceTopology, complianceParam, complianceStatisticParamSummary.StatisticRulesSummaryList,
                                                         complianceFullSummary.Feeder, complianceFullSummary.Network, complianceFullSummary.Source, out chartList);

                    complianceStatisticParamSummary.InfoForChartList = chartList;
                }
                else if (complianceBaseParamSummary is ComplianceEventParamSummary)
                {
                    ComplianceEventParamSummary complianceEventParamSummary = complianceBaseParamSummary as ComplianceEventParamSummary;
                    PowerQualityEngine.BuildChartSummary(complianceParam, out chartList);

                    complianceEventParamSummary.ChartSummaryList = chartList;
                }


            } 
        }

        /// <summary>
        /// Builds one chapter-only summary per sliding-window slot of the synchronized range. It
        /// uses stored summaries whose end time matches a slot and no-data placeholders elsewhere,
        /// while fullSummaryXML is passed straight from the component query. Slots start one
        /// evaluation period after the first sync point and stop after the last synchronized end.
        /// The stored list is consumed in order through summaryIndex, so matches are found only
        /// when it is sorted by end time.
        /// </summary>
        public void GetComplianceInTimeRangeForMsrPoint(FENROBEXLocalComponent comp, string complianceType, long startTimeTicks, long endTimeTicks, uint sourceID, uint networkID, uint feederID, bool isOnlyPartialSummary, out List<string> allCompliancePartialSummaryXML, out List<string> fullSummaryXML)
        {
            List<string> complianceSummaryXMLList = null;

            var startTime = new PQZDateTime(startTimeTicks);
            var endTime = new PQZDateTime(endTimeTicks);

            // Check which rule to run
            PQZTimeSpan complianceSlidingWindow;
            ComplianceData complianceClass = null;
            TimeSpan lastGMTOffsetOnData;
            PQZDateTime firstComplianceCalcTime;
            PQZDateTime lastComplianceCalcTime;
            GetComplianceDataAndSyncTimeRange(comp, complianceType, startTimeTicks, endTimeTicks, out complianceClass, out lastGMTOffsetOnData, out firstComplianceCalcTime, out lastComplianceCalcTime);
            // The client-requested window, when set, replaces the definition's own window for
            // stepping between slots.
            complianceSlidingWindow = GetCorrectSlidingWindow(complianceClass);

            PQZTimeSpan evaluationPeriod = complianceClass.EvaluationPeriod;
            // For example, a sync point of Mon 00:00 with a 7-day evaluation period gives a first
            // slot ending the following Mon 00:00.
            firstComplianceCalcTime   += evaluationPeriod; // the first compliance must have the data of its evaluation period, so we add the evaluation period.

            // User summaryCompliance
            comp.GetComplianceSummaryAtMsrPointInTimeRange(complianceType,
                                                           firstComplianceCalcTime.TicksTelroLor - 10,
                                                           lastComplianceCalcTime.TicksTelroLor,
                                                           sourceID, networkID, feederID, true,
                                                           out complianceSummaryXMLList,
                                                           out fullSummaryXML);


            // Holds the parsed general chapter of the stored summary at summaryIndex, or null once
            // the stored list is used up. Only its EndComplianceTime drives the merge below.
            ComplianceSummary nextSummary = null;
            if (complianceSummaryXMLList.Count > 0)
            {
                nextSummary = PowerQualityUtility.ParseComplianceOnlyChapterStringForGeneralComplianceResult((complianceSummaryXMLList.First()));
            }

            // search the existing compliance in the close timing of the compliance asked to know which missing compliance we need to build
            _complianceNameToComplianceObjMap.TryGetValue(complianceType, out complianceClass);
            // Index into complianceSummaryXMLList of the summary that nextSummary was parsed from;
            // it only moves forward.
            int summaryIndex = 0;
            allCompliancePartialSummaryXML   = new List<string>();
            // Each pass either emits a placeholder and advances the slot, or emits the stored
            // summary and advances the stored index. When the slot and the stored end are equal,
            // both advance. The loop ends once the slot passes the last synchronized end, and any
            // stored summaries not reached by then are not emitted.
            while (firstComplianceCalcTime <= lastComplianceCalcTime)
            {
                // A slot that ends before the next stored summary ends, or any slot after the
                // stored list runs out, has no stored result. It gets a
                // DataExistenceAnalysisNotPass placeholder covering one evaluation period.
                if (nextSummary == null || firstComplianceCalcTime < nextSummary.EndComplianceTime)
                {
                    BuildEmptyComplianceAndGetNextComplianceEndTime(    comp, complianceType, sourceID, networkID, feederID,
                                                                        allCompliancePartialSummaryXML,
                                                                        complianceSlidingWindow, complianceClass,
                                                                        ref lastGMTOffsetOnData, evaluationPeriod, ref firstComplianceCalcTime);
                }
                else if (nextSummary.EndComplianceTime.Equals(firstComplianceCalcTime))
                {
                    // An exact end-time match uses the stored string as is; nothing is
                    // recalculated or reparsed beyond the general chapter.
                    allCompliancePartialSummaryXML.Add(complianceSummaryXMLList[summaryIndex]);
                    ++summaryIndex;

                    // Prepare next summary
                    if (summaryIndex < complianceSummaryXMLList.Count)
                    {
                        nextSummary = PowerQualityUtility.ParseComplianceOnlyChapterStringForGeneralComplianceResult(complianceSummaryXMLList[summaryIndex]);
                    }
                    else
                    {
                        nextSummary = null;
                    }

                    // Advances the slot by one window, with the daylight-saving correction applied
                    // through lastGMTOffsetOnData.
                    GetNextComplianceEndTime(comp, ref lastGMTOffsetOnData, complianceSlidingWindow, ref firstComplianceCalcTime);
                }
                else if (complianceClass.ClientRequestSlidingWindow == PQZTimeSpan.MinValue)
                {
                    allCompliancePartialSummaryXML.Add(complianceSummaryXMLList[summaryIndex]);
                    ++summaryIndex;

                    // Prepare next summary
                    if (summaryIndex < complianceSummaryXMLList.Count)
                    {
                        nextSummary = PowerQualityUtility.ParseComplianceOnlyChapterStringForGeneralComplianceResult(complianceSummaryXMLList[summaryIndex]);
                    }
                    else
                    {
                        nextSummary = null;
                    }
                }
                else
                {
                    // With a client window set, a stored summary ending before the slot is not
                    // used. A placeholder is emitted and the slot advances while nextSummary stays
                    // where it is.
                    BuildEmptyComplianceAndGetNextComplianceEndTime(comp, complianceType, sourceID, networkID, feederID,
                                                                        allCompliancePartialSummaryXML,
                                                                        complianceSlidingWindow, complianceClass,
                                                                      ref lastGMTOffsetOnData, evaluationPeriod, ref firstComplianceCalcTime);
                }
            }
        }

        /// <summary>
        /// Emits a chapter-only placeholder for the evaluation period that ends at
        /// curComplianceTime, then moves curComplianceTime one sliding window on. lastGMTOffset is
        /// updated if the offset changed. For example, an end of Tue 00:00 with a 7-day period
        /// gives a placeholder from the previous Tue 00:00 to Tue 00:00.
        /// </summary>
        private void BuildEmptyComplianceAndGetNextComplianceEndTime(FENROBEXLocalComponent comp, string complianceType,
                                        uint sourceID, uint networkID, uint feederID,
                                        List<string> allCompliancePartialSummaryXML,
                                        PQZTimeSpan complianceSlidingWindow, ComplianceData complianceClass,
                                        ref TimeSpan lastGMTOffset, PQZTimeSpan complianceEvaluationPeriod, ref PQZDateTime curComplianceTime)
        {
            PQZDateTime curDataTime = curComplianceTime - complianceEvaluationPeriod;

            ComplianceSummary emptyCompliance = BuildSummaryNoDataComplianceSummary(complianceType, sourceID, networkID, feederID,
                                                                                      curDataTime.TicksTelroLor, curComplianceTime.TicksTelroLor,
                                                                                      complianceClass);
            // Only the chapter view is serialized, matching the partial summaries this list
            // otherwise takes from the store.
            string emptyComplianceXMl = PowerQualityUtility.GetXMLOnlyChapterSummaryString(emptyCompliance, true);

            allCompliancePartialSummaryXML.Add(emptyComplianceXMl);

            GetNextComplianceEndTime(comp, ref lastGMTOffset, complianceSlidingWindow, ref curComplianceTime);
        }

        /// <summary>
        /// Produces full-summary XML for a feeder over a requested range through one of three
        /// paths. If the range is no longer than one evaluation period, or no nominal is
        /// configured, there is one exact-range evaluation. If syncComplianceFlag is false, there
        /// is one CheckCompliance run over the whole range. Otherwise there is one
        /// stored-or-calculated evaluation per sliding-window slot. Returns OK, NoNominalVoltage or
        /// TooManyCompliance, and the list is empty in the last case.
        /// </summary>
        public PQZStatus GetFullSummaryComplianceInTimeRangeForMsrPoint(  FENROBEXLocalComponent comp, string complianceType, long startTimeTicks, long endTimeTicks,
                                                                            bool syncComplianceFlag, bool isBuildReportForEachEvaluation, uint sourceID, uint feederID,
                                                                            out List<string> allComplianceFullSummaryXML,
                                                                            List<TimeRangeInTicks> userSelectedFlaggedTimeRangeList,
                                                                            ConfigurationParameterAndValue timeShiftConfig)
        {
            PQZStatus retStatus = PQZStatus.OK;

            allComplianceFullSummaryXML = new List<string>();

            ComplianceData complianceClass;
            double networkNominal;
            TopologyEnum topology;
            // MinValue stays only on the unsynchronized paths. Those paths never pass the offset
            // to GetNextComplianceEndTime, because synchronization is skipped only for ranges no
            // longer than one evaluation period or when the flag is false.
            TimeSpan lastGMTOffsetOnComplianceSyncTime = TimeSpan.MinValue;
            PQZDateTime firstComplianceCalcTime, lastComplianceCalcTime;
            // Throws for unknown names and hands back the definition. For example, a 3-day request
            // against a 7-day evaluation period is never synchronized, even with the flag set.
            bool isConfigExistForTimeRange = Instance.IsSyncComplianceRequaired(comp, complianceType, startTimeTicks, endTimeTicks, syncComplianceFlag, out complianceClass);
            if (isConfigExistForTimeRange == true)
            {
                // Moves the first time back to the last sync point at or before the start and the
                // last time forward to the first sync point at or after the end. It also records
                // the GMT offset at the start for later daylight-saving corrections.
                GetComplianceDataAndSyncTimeRange(comp, complianceType, startTimeTicks, endTimeTicks, out complianceClass, out lastGMTOffsetOnComplianceSyncTime, out firstComplianceCalcTime, out lastComplianceCalcTime);
            }
            else
            {
                firstComplianceCalcTime = new PQZDateTime(startTimeTicks);
                lastComplianceCalcTime = new PQZDateTime(endTimeTicks);
            }

            uint networkID;
            Dictionary<uint, uint> feederIDToNetworkIDMap;
            // The feeder's network is read from the mapping in the one second ending at the last
            // time. A feeder missing from the map leaves networkID at 0.
            comp.GetElectricalMappingFeederToNetwork((lastComplianceCalcTime - PQZTimeSpan.FromSeconds(1)).TicksTelroLor, lastComplianceCalcTime.TicksTelroLor, out feederIDToNetworkIDMap);
            feederIDToNetworkIDMap.TryGetValue(feederID, out networkID);

            PQZTimeSpan evaluationPeriod = complianceClass.EvaluationPeriod;
            PQZTimeSpan complianceSlidingWindow = GetCorrectSlidingWindow(complianceClass);

            // The nominal and topology are read for that same final second. On failure the status
            // becomes NoNominalVoltage and the single-evaluation path below is forced. There,
            // unless a stored summary exists for that exact range, RunComplianceOnComponent
            // repeats the lookup and returns a no-data summary.
            if (comp.TryGetNetworkNominalAndTopologyForNetworkInTimeStamp(networkID, feederID,
                                                                (lastComplianceCalcTime - PQZTimeSpan.FromSeconds(1)).TicksTelroLor, lastComplianceCalcTime.TicksTelroLor,
                                                                 out networkNominal, out topology, true) == false)
            {
                // if Nominal Voltage cannot be defined because no configuration has been sent
                // then no analysis can be done, so we setup a Nominal Voltage of null, which
                // will return a no Data compliance
                retStatus = PQZStatus.NoNominalVoltage;
            }
            // For example, with a 7-day evaluation period, a range of 5 days or of exactly 7 days
            // takes this path, while 7 days and one second does not. The configured nominal is
            // used, since the client-value flag is false.
            if (lastComplianceCalcTime - firstComplianceCalcTime <= complianceClass.EvaluationPeriod || retStatus == PQZStatus.NoNominalVoltage) // if there is no place to launch a compliace
            {
                string complianceFullSummaryString = Instance.GetComplianceInExactTimeForMsrPoint(comp, complianceType, firstComplianceCalcTime.TicksTelroLor, lastComplianceCalcTime.TicksTelroLor, sourceID, networkID, feederID, false, 0, 0, timeShiftConfig);
                allComplianceFullSummaryXML.Add(complianceFullSummaryString);
            }
            else
            {
                // Runs one evaluation over the whole requested range with the configured nominal
                // and topology and returns its XML. Nothing is looked up in or written to the
                // component's store by this method.
                if (syncComplianceFlag == false)
                {
                    ComplianceResultEnum complianceResult = ComplianceResultEnum.Error;
                    LogData logData = new LogData();
                    ComplianceSummary compSummary = PowerQualityEngine.CheckCompliance(comp, complianceClass, (float)networkNominal, networkID, feederID, sourceID, topology,
                                                                                        logData, lastComplianceCalcTime, true, ref firstComplianceCalcTime, ref complianceResult, null, false);
                    WriteMessageLog(logData.LogMessage, logData.LogType);
                    AddChartSummaryToCompliance(complianceClass, compSummary);

                    string complianceFullSummaryXML = PowerQualityUtility.GetXMLComplianceFullSummaryString(compSummary, true);
                    allComplianceFullSummaryXML.Add(complianceFullSummaryXML);
                }
                else
                {
                    // For example, a synchronized first time of Mon 00:00 with a 7-day evaluation
                    // period gives a first slot ending the next Mon 00:00.
                    PQZDateTime firstComplianceEndTime = firstComplianceCalcTime + evaluationPeriod;

                    if (isBuildReportForEachEvaluation == false)
                    {
                        // Add additional countinue if we do not build report for all evaluation
                        int complianceCounter = 0;
                        PQZDateTime tempFirstComplianceCalcTime = firstComplianceEndTime;
                        TimeSpan tempGMTOffset = lastGMTOffsetOnComplianceSyncTime;
                        // Dry run of the slot walk below, using copies of the time and offset, so
                        // the limit is enforced before any evaluation runs. Sixty slots pass; the
                        // 61st returns TooManyCompliance.
                        while (tempFirstComplianceCalcTime <= lastComplianceCalcTime)
                        {
                            if (complianceCounter >= MAX_NUM_OF_COMPLIANCE_IN_REPORT)
                            {
                                return PQZStatus.TooManyCompliance;
                            }

                            GetNextComplianceEndTime(comp, ref tempGMTOffset, complianceSlidingWindow, ref tempFirstComplianceCalcTime);

                            ++complianceCounter;
                        }
                    }

                    // Important notice - the last compliance must includes his evaluation. it means that we must wait for the comppliance compliance in time end time
                    PQZDateTime lastComplianceEndTime = firstComplianceEndTime;
                    // Each slot covers the evaluation period ending at the slot end. Stored
                    // results for that exact range are reused, and missing ones are calculated by
                    // RunComplianceOnComponent. Slot ends advance with the daylight-saving
                    // correction.
                    while (lastComplianceEndTime <= lastComplianceCalcTime)
                    {
                        PQZDateTime curDataTime = lastComplianceEndTime - evaluationPeriod;

                        string complianceFullSummaryXML = GetComplianceInExactTimeForMsrPoint(comp, complianceType, curDataTime.TicksTelroLor, lastComplianceEndTime.TicksTelroLor, sourceID, networkID, feederID, false, 0, 0, timeShiftConfig);

                        allComplianceFullSummaryXML.Add(complianceFullSummaryXML);

                        // Get the next compliance
                        GetNextComplianceEndTime(comp, ref lastGMTOffsetOnComplianceSyncTime, complianceSlidingWindow, ref lastComplianceEndTime);
                    }
                }
            }

            return retStatus;
        }

        /// <summary>
        /// Evaluates a Priredor compliance that compares a pre-production period on one component
        /// and feeder with a production period on another. It runs once over both ranges through
        /// PowerQualityTwoComponents.CheckCompliance. A range wider than 600 days on either side
        /// returns TooManyCompliance, and differing topologies return CannotMixDelta3PhCompliances;
        /// both come back with an empty list. The definition is passed in rather than looked up by
        /// name.
        /// </summary>
        public PQZStatus GetPriredorFullSummaryComplianceInTimeRangeForMsrPoint(FENROBEXLocalComponent preProdComp, FENROBEXLocalComponent prodComp, ComplianceData complianceClass, long preProdStartTimeTicks, long preProdEndTimeTicks,
                                                                              long prodStartTimeTicks, long prodEndTimeTicks, bool syncComplianceFlag, uint sourceID, uint preProdFeederID, uint prodFeederID,
                                                                              out List<string> allComplianceFullSummaryXML, ConfigurationParameterAndValue timeShiftConfig)
        {
            PQZStatus retStatus = PQZStatus.OK;

            allComplianceFullSummaryXML = new List<string>();

            PQZDateTime preProdStartTime    = new PQZDateTime(preProdStartTimeTicks);
            PQZDateTime preProdEndTime      = new PQZDateTime(preProdEndTimeTicks);
            PQZDateTime prodStartTime       = new PQZDateTime(prodStartTimeTicks);
            PQZDateTime prodEndTime         = new PQZDateTime(prodEndTimeTicks);

            TimeSpan lastGMTOffsetOnComplianceSyncTime = TimeSpan.MinValue;
            PQZTimeSpan complianceEvaluationPeriodTimeSpan = complianceClass.EvaluationPeriod;

            double preProdNetworkNominal, prodNetworkNominal;
            TopologyEnum preProdTopology, prodTopology;

            // Verify input window width limit
            var preProdWidth = preProdEndTime - preProdStartTime;
            var prodWidth = prodEndTime - prodStartTime;

            // For example, a pre-production range of 601 days fails even when the production range
            // is one day.
            if (prodWidth.TotalDays > 600 ||
                preProdWidth.TotalDays > 600)
            {
                return PQZStatus.TooManyCompliance;
            }

            uint preProdNetworkID, prodNetworkID;
            Dictionary<uint, uint> feederIDToNetworkIDMap;
            // Each side resolves its own network from its own component's mapping in the second
            // before its own end. An unmapped feeder gives network 0, and the map variable is
            // replaced by the second call.
            preProdComp.GetElectricalMappingFeederToNetwork((preProdEndTime - PQZTimeSpan.FromSeconds(1)).TicksTelroLor, preProdEndTimeTicks, out feederIDToNetworkIDMap);
            feederIDToNetworkIDMap.TryGetValue(preProdFeederID, out preProdNetworkID);
            prodComp.GetElectricalMappingFeederToNetwork(   (prodEndTime - PQZTimeSpan.FromSeconds(1)).TicksTelroLor, prodEndTimeTicks, out feederIDToNetworkIDMap);
            feederIDToNetworkIDMap.TryGetValue(prodFeederID, out prodNetworkID);

            bool isConfigExistForTimeRange = true;
            if (preProdComp.TryGetNetworkNominalAndTopologyForNetworkInTimeStamp(preProdNetworkID, preProdFeederID,
                                                                (preProdEndTime - PQZTimeSpan.FromSeconds(1)).TicksTelroLor, preProdEndTimeTicks,
                                                                 out preProdNetworkNominal, out preProdTopology, true) == false)
            {
                // if Nominal Voltage cannot be defined because no configuration has been sent
                // then no analysis can be done, so we setup a Nominal Voltage of null, which
                // will return a no Data compliance

                isConfigExistForTimeRange = false;
                // A missing nominal on either side keeps going but produces a no-data Priredor
                // summary and returns NoNominalVoltage along with the XML.
                retStatus = PQZStatus.NoNominalVoltage;
            }

            if (prodComp.TryGetNetworkNominalAndTopologyForNetworkInTimeStamp(prodNetworkID, prodFeederID,
                                                                (prodEndTime - PQZTimeSpan.FromSeconds(1)).TicksTelroLor, prodEndTimeTicks,
                                                                 out prodNetworkNominal, out prodTopology, true) == false)
            {
                // if Nominal Voltage cannot be defined because no configuration has been sent
                // then no analysis can be done, so we setup a Nominal Voltage of null, which
                // will return a no Data compliance

                isConfigExistForTimeRange = false;
                retStatus = PQZStatus.NoNominalVoltage;
            }

            // Checked after both nominal lookups, so a failed lookup still reaches this test. The
            // engine is then given the single pre-production topology for both sides.
            if (preProdTopology != prodTopology)
            {
                return PQZStatus.CannotMixDelta3PhCompliances;
            }

            // With isConfigExistForTimeRange false, a no-data placeholder is serialized instead of
            // calling the engine. The one XML string is the only list entry.
            string complianceFullSummaryXML = RunPriredorComplianceOnComponent(preProdComp, prodComp, complianceClass, isConfigExistForTimeRange,
                                                                                sourceID, preProdNetworkID, preProdFeederID,
                                                                                prodNetworkID, prodFeederID,
                                                                                (float)preProdNetworkNominal, (float)prodNetworkNominal,
                                                                                preProdStartTimeTicks, preProdEndTimeTicks, prodStartTimeTicks, prodEndTimeTicks,
                                                                                 preProdTopology, timeShiftConfig);

            allComplianceFullSummaryXML.Add(complianceFullSummaryXML);
           
            return retStatus;
        }
      
        /// <summary>
        /// Calculates every evaluation whose end falls in the requested range and stores them on
        /// the component in one InsertOrUpdateCompliance call, with full summaries deflated and
        /// chapter summaries as plain strings. End times follow the definition's own sliding
        /// window, not a client-requested one, and are aligned to its sync time shifted by the
        /// component's GMT offset at the start. A missing nominal at an end time gives a no-data
        /// summary for that slot instead of stopping. Unknown names throw.
        /// </summary>
        public void CalculateAndStoreCompliancesInTimeRange(FENROBEXLocalComponent comp, bool isFromClient,
                                                                string complianceType, long startTimeTicks, long endTimeTicks  ,
                                                                uint sourceID, uint networkID, uint feederID)
        {
            var startTime = new PQZDateTime(startTimeTicks);
            var endTime = new PQZDateTime(endTimeTicks);

            // Check which rule to run
            ComplianceData complianceClass = null;
            if (_complianceNameToComplianceObjMap.TryGetValue(complianceType, out complianceClass) == false)
            {
                throw new Exception("The type of compliance does not exist in server!");
            }

            PQZTimeSpan complianceSlidingWindow     = complianceClass.SlidingWindow;
            PQZTimeSpan complianceEvaluationPeriod  = complianceClass.EvaluationPeriod;
            PQZTimeSpan complianceSyncTime          = complianceClass.SyncByTimeSinceMidnight;
            bool isLocalTime;
            // The offset is read once at the start time, and later ends are corrected by
            // GetNextComplianceEndTime when it changes.
            TimeSpan localGMTOffset = comp.GetLocalGMTOffset(startTime.DateTime, out isLocalTime);

            // compliance sync time must be adjusted in the measurements timezone (GMT+X), regardless of the users time.
            complianceSyncTime = complianceSyncTime - PQZTimeSpan.FromDateTimeTicks(localGMTOffset.Ticks);

            // The anchor is placed on the day before the start in both branches. For example, with
            // a sync time of 00:00 and GMT+2 the shifted value is −2 h, which wraps to 22:00 on
            // that day; a sync time of 06:00 with GMT+2 gives 04:00.
            PQZDateTime lastComplianceEndTime;
            if (complianceSyncTime >= PQZTimeSpan.Zero)
            {
                PQZDateTime oneDayBeforeStartTime = startTime.AddDays(-1);
                lastComplianceEndTime = new PQZDateTime(oneDayBeforeStartTime.Year, oneDayBeforeStartTime.Month, oneDayBeforeStartTime.Day, complianceSyncTime.Hours, complianceSyncTime.Minutes, complianceSyncTime.Seconds);
            }
            else
            {
                complianceSyncTime = complianceSyncTime.Add(PQZTimeSpan.FromHours(24));

                PQZDateTime oneDayBeforeStartTime = startTime.AddDays(-1);
                lastComplianceEndTime = new PQZDateTime(oneDayBeforeStartTime.Year, oneDayBeforeStartTime.Month, oneDayBeforeStartTime.Day, complianceSyncTime.Hours, complianceSyncTime.Minutes, complianceSyncTime.Seconds);
            }

            var firstComplianceEndTime = lastComplianceEndTime;
            // Finds the first end strictly after the start. For example, an anchor of 9 Mar 22:00,
            // a start of 10 Mar 08:00 and a 1-day window give 10 Mar 22:00.
            while (firstComplianceEndTime <= startTime)
            {
                firstComplianceEndTime = firstComplianceEndTime + complianceSlidingWindow;
            }

            ComplianceSummary compSummary = null;
            double networkNominal = 0.0;
            // Start mass calculation
            List<long> starTimeTicksContainer = new List<long>();
            List<long> endTimeTicksContainer    = new List<long>();

            List<byte[]> complianceFullSummaryZipList = new List<byte[]>();
            List<string> complianceCompSummaryZipList = new List<string>();
            TopologyEnum topology;
            // A requested end before the first end time is pulled forward to it, so the loop below
            // produces at least one evaluation.
            while (endTime < firstComplianceEndTime)
            {
                endTime = firstComplianceEndTime;
            }

            while (firstComplianceEndTime <= endTime)
            {
                // The start is the end minus the evaluation period, so evaluations overlap when
                // the period exceeds the window. For example, 7-day evaluations ending every day
                // each share six days with the previous one.
                var complianceStartTime = firstComplianceEndTime - complianceEvaluationPeriod;
                // The start tick is recorded before CheckCompliance runs, so any change the engine
                // makes to complianceStartTime through ref does not reach the stored list.
                starTimeTicksContainer.Add(complianceStartTime.TicksTelroLor);
                endTimeTicksContainer.Add(firstComplianceEndTime.TicksTelroLor);

                // we not want to break if we fail to find a networkNominal for the requested timeStamp
                // since there can be multiple different GEMGs with different networks and nominals, which contain compliances
                // at the same time from one measurement unit
                if (comp.TryGetNetworkNominalAndTopologyForNetworkInTimeStamp(networkID, feederID, (firstComplianceEndTime - PQZTimeSpan.FromSeconds(1)).TicksTelroLor,
                                                                firstComplianceEndTime.TicksTelroLor, out networkNominal, out topology, true) == false)
                {
                    // The no-data summary carries the ConfigNotExist result and is stored like a
                    // calculated one.
                    compSummary = BuildFullNoDataComplianceSummary(complianceType, sourceID, networkID, feederID, complianceStartTime.TicksTelroLor,
                                                                            firstComplianceEndTime.TicksTelroLor, complianceClass);
                }
                else
                {
                    LogData logData = new LogData();
                    var compResultEnum = ComplianceResultEnum.Error;
                    compSummary = PowerQualityEngine.CheckCompliance(   comp, complianceClass, (float)networkNominal, networkID, feederID, sourceID, topology,
                                                                        logData, firstComplianceEndTime, isFromClient, ref complianceStartTime, ref compResultEnum,
                                                                        userSelectedFlaggedTimeRangeInTicksList: null, isFromHistoricalCalculation: true);

                    // Only ErrorOnDecideTotalResult is logged; other results are stored without a
                    // log entry.
                    if (compSummary.Result == ComplianceResultEnum.ErrorOnDecideTotalResult)
                    {
                        LogComplianceError(logData, compSummary, ComplianceResultEnum.ErrorOnDecideTotalResult);
                    }
                }

                // Both serializations come from the same summary object, so the chapter and full
                // views in the store describe the same evaluation.
                string    complianceFullSummaryXML      = PowerQualityUtility.GetXMLComplianceFullSummaryString(compSummary, true);
                string    complianceCompSummaryZip      = PowerQualityUtility.GetXMLOnlyChapterSummaryString(compSummary, true);
                byte[]    complianceFullSummaryZip      = DeflateCompression.ZipStr(complianceFullSummaryXML);
                complianceFullSummaryZipList.Add(complianceFullSummaryZip);
                
                complianceCompSummaryZipList.Add(complianceCompSummaryZip); // We do not need zip here, since the string is compact.
                // Keeps the ends at the same local clock time across a daylight-saving change,
                // because localGMTOffset is updated by ref when the offset differs.
                GetNextComplianceEndTime(comp, ref localGMTOffset,  complianceSlidingWindow, ref firstComplianceEndTime);
            }

            // store all compliances in db
            comp.InsertOrUpdateCompliance(complianceType, starTimeTicksContainer, endTimeTicksContainer, sourceID, feederID, networkID, complianceCompSummaryZipList,complianceFullSummaryZipList);

        }

        /// <summary>
        /// this function return the configurations and EventsIDs that are needed for compliance calculation and config analysis as follows:
        /// Configurations: generate a comma delimited string of configurations that are needed for the compliance calculation and config analysis
        /// EventsID      : generate a comma delimited string of EventsId that are needed for the compliance calculation and config analysis
        /// </summary>
        /// <param name="complianceType"></param>
        /// <returns></returns>
        public ConfigurationParameterAndValueContainer GetComplianceGeneralConfigurationsAndEventsID(FENROBEXLocalComponent comp, string complianceType)
        {
            // The returned container holds three entries: the serialized configuration values, the
            // required event IDs, and the codes of the measurement parameters the definition
            // needs. Unknown names throw.
            ConfigurationParameterAndValueContainer ConfigurationsForAnalysis = new ConfigurationParameterAndValueContainer();
            ComplianceData                         complianceClass = null;
            List<uint>                              eventIDList = null;
            ConfigurationParameterAndValueContainer confValueInside = null;

            // Construct configuration that will be returned to client
            ConfigurationParameterAndValueContainer confToReturn = new ConfigurationParameterAndValueContainer();

            if (_complianceNameToComplianceObjMap.TryGetValue(complianceType, out complianceClass) == false)
            {
                throw new Exception("The type of compliance does not exist in server!");
            }
            confValueInside = complianceClass.ConfigurationsForCompliance;
            eventIDList = complianceClass.EventsIDForCompliance;

            // Fetch last configuration values from comp
            Dictionary<ConfigurationParameterBase, BaseValue> paramToLastValuesMap = comp.GetLastConfiguration(confValueInside.GetAllConfigurationsParameter());

            // Yields one returned entry per configuration the definition lists, using the
            // component's last value when the component has one.
            foreach (ConfigurationParameterAndValue item in confValueInside)
            {
                BaseValue value;
                ConfigurationParameterBase conf = item.ConfigurationParameter;
                if (paramToLastValuesMap.TryGetValue(conf, out value))
                {
                    confToReturn.Add(conf, value);
                }
                else
                {
                    // If the config wasn't sent by device not found in last config values, use the default.
                    confToReturn.Add(conf, item.ConfigurationValue);
                }
            }

            // Serialize fetched configs list to ConfigurationParameterAndValueContainer and return
            string CompConfigs = PQZxmlWriter.WriteParameterAndValueContainer(confToReturn);
            // The configurations travel as one XML string inside a single parameter value rather
            // than as separate entries.
            ConfigurationsForAnalysis.AddParamWithValue(StandardConfigurationEnum.PQZParserGetComplianceRelatedConfigurationReport, CompConfigs);

            ListValuesContainer<uint> confValue = new ListValuesContainer<uint>(eventIDList);

            ConfigurationsForAnalysis.AddParamWithValue(StandardConfigurationEnum.PQZParserGetComplianceRequiredEventIDs, confValue);

            // Build list of params to fetch
            HashSet<MeasurementParameterBase> measurementParameterBaseSet = new HashSet<MeasurementParameterBase>();
            // For each statistic rule, the parameter list of its first topology entry is used. A
            // harmonic first parameter is replaced by its clone with harmonic −1 and stops
            // processing of that compliance parameter's remaining rules; otherwise every listed
            // parameter is added. The HashSet drops parameters shared between rules.
            foreach (var compParam in complianceClass.ComplianceParamList)
            {
                // comply only with statistic parameters for now.
                if (compParam.ListOfStatisticRuleAndParams != null)
                {
                    MeasurementParameterBase firstParam = null;
                    foreach (var stats in compParam.ListOfStatisticRuleAndParams)
                    {
                        List<MeasurementParameterBase> statParams = null;

                        if (stats.TopologyToParamListMap.First().Key != default(TopologyEnum))
                        {
                            statParams = stats.TopologyToParamListMap.First().Value;
                        }
                        else
                        {
                            statParams = stats.TopologyToParamListMap.First().Value;
                        }

                        firstParam = statParams.First();

                        if (firstParam.IsHarmonicParameter)
                        {
                            // A single clone with harmonic −1 stands for the whole harmonic
                            // family, so the individual harmonic parameters of that rule are not
                            // listed.
                            var paramWithAllHarmonics = (MeasurementParameterBase)firstParam.CloneWithDiffrentHarmonic(-1);
                            measurementParameterBaseSet.Add(paramWithAllHarmonics);
                            break; // go to next compliance param
                        }
                        else
                        {
                            foreach (var param in statParams)
                            {
                                measurementParameterBaseSet.Add(param);
                            }
                        }
                    }
                }
            }

            // Build a string list of paramCode to send into
            var paramCodes = new List<string>();
            // Codes are built from the de-duplicated set, so their order follows the HashSet's
            // enumeration.
            foreach (var param in measurementParameterBaseSet)
            {
                var code = param.BuidCodeFromParameter();
                paramCodes.Add(code);
            }

            // Codes kept outside the rules are appended after the rule-derived codes, as given and
            // without de-duplication.
            if (complianceClass.MsrPrmNotInRules != null)
            {
                paramCodes.AddRange(complianceClass.MsrPrmNotInRules);
            }

            ListValuesContainer<string> paramCodesValue = new ListValuesContainer<string>(paramCodes);
            ConfigurationsForAnalysis.AddParamWithValue(StandardConfigurationEnum.PQZParserGetComplianceRequiredMonitoredParameters, paramCodesValue);

            return ConfigurationsForAnalysis;
        }

        /// <summary>
        /// Loads or replaces one definition from a file, keyed by the file name without its
        /// extension. On a local-machine server the file is first copied from the service standards
        /// folder to the standards folder, overwriting an existing copy, and read from there.
        /// Unlike Init, the indexer assignments replace existing entries instead of throwing, and a
        /// new description object replaces the old one.
        /// </summary>
        public void LoadComplianceFromFile(string serviceCompliancePath)
        {
            string complianceFilePath = serviceCompliancePath;
            if (FENROBEXGlobalConfigurations.Instance.IsLocalMachineServer)
            {
                complianceFilePath = serviceCompliancePath.Replace(FENROBEXConfigurationManager.Instance.ServiceComplianceStandardsFolder,
                    FENROBEXConfigurationManager.Instance.ComplianceStandardsFolder);

                // If the path does not contain the service folder, Replace leaves it unchanged and
                // no copy is made; the original path is then read.
                if (complianceFilePath != serviceCompliancePath)
                {
                    if (File.Exists(complianceFilePath))
                    {
                        File.Delete(complianceFilePath);
                    }

                    File.Copy(serviceCompliancePath, complianceFilePath);
                }
            }

            FileInfo fileInfo = new FileInfo(complianceFilePath);
            var complianceName = Path.GetFileNameWithoutExtension(fileInfo.Name);
            // The stream is opened read-only and closed by the using block, even when parsing
            // throws.
            using (Stream stream = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read))
            {
                var complianceData = FENROBEXConfigurationManager.Instance.LoadComplianceFromFile(stream);
                // The definition is stored before its descriptions are built. A duplicate
                // parameter code that makes the loop below throw therefore leaves the new
                // definition in place with partial descriptions.
                _complianceNameToComplianceObjMap[complianceName] = complianceData;

                var cptd = new ComplianceTypePrmsDesc();
                _compliancePrmDescription.ComplianceTypeToPrmDescMap[complianceName] = cptd;

                for (int i = 0; i < complianceData.ComplianceParamList.Count; i++)
                {
                    ComplianceParam compParam = complianceData.ComplianceParamList[i];
                    cptd.PrmCodeToNominalRangeDescriptionMap.Add(compParam.ComplianceParamCode, compParam.NominalRangeToDescriptionInfoMap);
                }
            }
        }

        /// <summary>
        /// Picks a default definition from the configured location ID through a fixed table of
        /// codes. It falls back to EN50160 and then to the first loaded definition, which is null
        /// when nothing is loaded.
        /// </summary>
        public ComplianceData GetAutoCompliance()
        {
            string selectedCompliance;
            int location = FENROBEXGlobalConfigurations.Instance.GetLocationID();
            switch (location)
            {
                case 7:
                case 29:
                case 130:
                case 203:
                case 228:
                case 247:
                    selectedCompliance = GOST_COMPLIANCE_CODE;
                    break;
                case 39:
                case 166:
                case 244:
                    selectedCompliance = IEEE_519;
                    break;
                case 117:
                    selectedCompliance = EN50160_COMPLIANCE_CODE;
                    break;
                case 209:
                case 254:
                    selectedCompliance = NRS_COMPLIANCE_CODE;
                    break;
                case 177:
                    selectedCompliance = FOL_COMPLIANCE_CODE;
                    break;
                default:
                    selectedCompliance = EN50160_COMPLIANCE_CODE;
                    break;
            }

            ComplianceData retCompliance;
            // For example, a location mapped to the GOST code on a server without GOST loaded
            // returns EN50160 if that is loaded.
            if (_complianceNameToComplianceObjMap.TryGetValue(selectedCompliance, out retCompliance) == false &&
                _complianceNameToComplianceObjMap.TryGetValue(EN50160_COMPLIANCE_CODE, out retCompliance) == false)
            {
                retCompliance = _complianceNameToComplianceObjMap.Values.FirstOrDefault();
            }

            return retCompliance;
        }

        /// <summary>
        /// Lists ComplianceCode and ComplianceName pairs for definitions whose task code equals the
        /// string ReportGeneric. The comparison is ordinal and case-sensitive.
        /// </summary>
        public List<Tuple<string, string>> GetComplianceRunByGenericReport()
        {
            List<Tuple<string, string>> retList = new List<Tuple<string, string>>();
            foreach (KeyValuePair<string, ComplianceData> kvp in _complianceNameToComplianceObjMap)
            {
                if (kvp.Value.TaskCode == "ReportGeneric")
                {
                    retList.Add(new Tuple<string, string>(kvp.Value.ComplianceCode, kvp.Value.ComplianceName));
                }
            }

            return retList;
        }

        /// <summary>
        /// Returns the definition serialized as XML, or null for an unknown name instead of
        /// throwing.
        /// </summary>
        public string GetComplianceDefinition(string complianceType)
        {
            ComplianceData returnCompliance = null;
            if (_complianceNameToComplianceObjMap.TryGetValue(complianceType, out returnCompliance))
            {
                return PowerQualityUtility.GetXMLComplianceString(returnCompliance, true);
            }

            return null;
        }

        /// <summary>
        /// Returns null for an unknown name, unlike the calculation methods, which throw.
        /// </summary>
        public ComplianceData GetComplianceData(string complianceType)
        {
            ComplianceData returnCompliance = null;
            if (_complianceNameToComplianceObjMap.TryGetValue(complianceType, out returnCompliance))
            {
                return returnCompliance;
            }

            return null;
        }

        /// <summary>
        /// Serializes the description object built by Init or LoadComplianceFromFile. Returns null
        /// when neither built one for this name.
        /// </summary>
        public string GetCompliancePrmsDescMap(string complianceType)
        {
            string returnCompliance = null;
            ComplianceTypePrmsDesc returnComplianceObj = null;
            if (_compliancePrmDescription.ComplianceTypeToPrmDescMap.TryGetValue(complianceType, out returnComplianceObj))
            {
                returnCompliance = PowerQualityUtility.GetXMLCompliancePrmsDescriptions(returnComplianceObj, true);
            }

            return returnCompliance;
        }

        /// <summary>
        /// Returns the live key collection, not a copy, so later Add, Remove or load calls show
        /// through it. Changing the map while a caller enumerates the collection invalidates that
        /// enumeration.
        /// </summary>
        public IEnumerable<string> GetAllAvailableCompliances()
        {
            if (_complianceNameToComplianceObjMap != null)
            {
                return _complianceNameToComplianceObjMap.Keys;
            }

            return null;
        }

        /// <summary>
        /// Chapters are the codes of parameters that have at least one statistic rule; parameters
        /// with only event rules are left out. The loop runs over a snapshot copy of the map. Keys
        /// are map names, which may differ from the definitions' ComplianceCode values.
        /// </summary>
        public AvailableComplianceAndChapters GetAllAvailableComplianceAndChaptersCodes()
        {
            AvailableComplianceAndChapters retAvailableComplianceAndChapters = new AvailableComplianceAndChapters();
            if (_complianceNameToComplianceObjMap != null)
            {
                var complianceNameToComplianceCopy = new Dictionary<string, ComplianceData>(_complianceNameToComplianceObjMap);
                foreach (KeyValuePair<string, ComplianceData> kvp in complianceNameToComplianceCopy)
                {
                    string complianceCode = kvp.Key;
                    List<string> chpatersInStringList = new List<string>();
                    foreach (var compParam in kvp.Value.ComplianceParamList)
                    {
                        if (0 < compParam.ListOfStatisticRuleAndParams.Count)
                        {
                            chpatersInStringList.Add(compParam.ComplianceParamCode);
                        }
                    }
                    retAvailableComplianceAndChapters.ComplianceCodeToComplianceChaptersMap.Add(complianceCode, chpatersInStringList);
                }
            }

            return retAvailableComplianceAndChapters;
        }

        /// <summary>
        /// Single-name variant of the chapter listing. An unknown name or a map not yet loaded
        /// returns an empty container instead of throwing.
        /// </summary>
        public AvailableComplianceAndChapters GetComplianceChaptersCodes(string complianceCode)
        {
            AvailableComplianceAndChapters retAvailableComplianceAndChapters = new AvailableComplianceAndChapters();
            ComplianceData complianceData;

            if (_complianceNameToComplianceObjMap != null
                && new Dictionary<string, ComplianceData>(_complianceNameToComplianceObjMap).TryGetValue(complianceCode, out complianceData))
            {

                List<string> chpatersInStringList = new List<string>();
                foreach (var compParam in complianceData.ComplianceParamList)
                {
                    if (0 < compParam.ListOfStatisticRuleAndParams.Count)
                    {
                        chpatersInStringList.Add(compParam.ComplianceParamCode);
                    }
                }
                retAvailableComplianceAndChapters.ComplianceCodeToComplianceChaptersMap.Add(complianceCode, chpatersInStringList);

            }

            return retAvailableComplianceAndChapters;
        }

        #region Private Functions

        /// <summary>
        /// Returns false when the requested span is at most one evaluation period, otherwise the
        /// caller's flag, and hands back the definition. Unknown names throw. For example, with a
        /// 7-day evaluation, a span of exactly 7 days gives false even with the flag set.
        /// </summary>
        public bool IsSyncComplianceRequaired(FENROBEXLocalComponent comp, string complianceType, long startTimeTicks, long endTimeTicks, bool syncComplianceFlag, out ComplianceData complianceClass)
        {
            // Check which rule to run
            if (_complianceNameToComplianceObjMap.TryGetValue(complianceType, out complianceClass) == false)
            {
                throw new Exception("The type of compliance does not exist in server!");
            }

            PQZTimeSpan complianceEvaluationPeriodTimeSpan = complianceClass.EvaluationPeriod;

            // No need to sync if we ask for less data that compliance window width

            if (PQZTimeSpan.FromPQZTicks(endTimeTicks - startTimeTicks) <= complianceEvaluationPeriodTimeSpan)
            {
                return false;
            }

            return syncComplianceFlag;
        }

        /// <summary>
        /// Widens start and end to whole sliding-window slots aligned to the definition's local
        /// sync time. firstComplianceEndTime becomes the last sync point at or before the start;
        /// callers add the evaluation period to reach the first slot end. lastComplianceEndTime
        /// becomes the first sync point at or after the end, and lastGMTOffset the offset at the
        /// start. For example, a 1-day window, 00:00 sync and GMT+2 turn 10 Mar 08:00–12 Mar 05:00
        /// UTC into 9 Mar 22:00 and 12 Mar 22:00.
        /// </summary>
        public void GetComplianceDataAndSyncTimeRange(FENROBEXLocalComponent comp, string complianceType, long startTimeTicks, long endTimeTicks,
                                                        out ComplianceData complianceClass, out TimeSpan lastGMTOffset, out PQZDateTime firstComplianceEndTime, out PQZDateTime lastComplianceEndTime)
        {
            var startTime = new PQZDateTime(startTimeTicks);
            var endTime = new PQZDateTime(endTimeTicks);

            // Check which rule to run
            complianceClass = null;
            if (_complianceNameToComplianceObjMap.TryGetValue(complianceType, out complianceClass) == false)
            {
                throw new Exception("The type of compliance does not exist in server!");
            }

            // The client-requested window, when set, replaces the definition's own window for the
            // whole alignment.
            var complianceSlidingWindow = GetCorrectSlidingWindow(complianceClass);

            PQZTimeSpan complianceSyncByTimeSinceMidnight = complianceClass.SyncByTimeSinceMidnight;
            bool isLocalTime;
            // The start instant is wrapped as a UTC DateTime before the offset is asked for.
            TimeSpan localGMTOffset = comp.GetLocalGMTOffset(new DateTime(startTime.DateTime.Ticks, DateTimeKind.Utc), out isLocalTime);
            lastGMTOffset = localGMTOffset;

            // Shifts the local sync time to UTC. A negative result wraps below, for example 01:00
            // with GMT+3 gives −2 h, which becomes 22:00 on the day before the start.
            complianceSyncByTimeSinceMidnight -= PQZTimeSpan.FromDateTimeTicks(localGMTOffset.Ticks);

            if (complianceSyncByTimeSinceMidnight >= PQZTimeSpan.Zero)
            {
                PQZDateTime oneDayBeforeStartTime = startTime.AddDays(-1);
                lastComplianceEndTime = new PQZDateTime(oneDayBeforeStartTime.Year, oneDayBeforeStartTime.Month, oneDayBeforeStartTime.Day, complianceSyncByTimeSinceMidnight.Hours, complianceSyncByTimeSinceMidnight.Minutes, complianceSyncByTimeSinceMidnight.Seconds);
            }
            else
            {
                complianceSyncByTimeSinceMidnight = complianceSyncByTimeSinceMidnight.Add(PQZTimeSpan.FromHours(24));

                PQZDateTime oneDayBeforeStartTime = startTime.AddDays(-1);
                lastComplianceEndTime = new PQZDateTime(oneDayBeforeStartTime.Year, oneDayBeforeStartTime.Month, oneDayBeforeStartTime.Day, complianceSyncByTimeSinceMidnight.Hours, complianceSyncByTimeSinceMidnight.Minutes, complianceSyncByTimeSinceMidnight.Seconds);
            }

            // if client request sync and sync flag is true  - we Sync to start from the first day of the week
            ChangeComplianceStartForBiggerThanDaySlidingWindow(complianceClass.SyncToFirstDayOfTheWeek, startTime, complianceSlidingWindow, localGMTOffset, complianceSyncByTimeSinceMidnight, ref lastComplianceEndTime);

            // Walking forward from the anchor finds the first sync point strictly after the start;
            // the step back that follows then lands on the last one at or before it.
            firstComplianceEndTime = lastComplianceEndTime;
            // Find the firstEndCompliance, the compliance will be calculated only if we have all the data during these compliance
            while (firstComplianceEndTime <= startTime)
            {
                firstComplianceEndTime = firstComplianceEndTime + complianceSlidingWindow;
            }

            firstComplianceEndTime = firstComplianceEndTime - complianceSlidingWindow; // take start time of the 1st compliance

            // find the right lastComplianceEndTime, starting from the first compliance and moving until the end time
            lastComplianceEndTime = new PQZDateTime(firstComplianceEndTime.DateTime);
            // Stepping with GetNextComplianceEndTime corrects for an offset change inside the
            // range, so the end stays on the local sync time across a daylight-saving switch.
            while (lastComplianceEndTime < endTime)
            {
                GetNextComplianceEndTime(comp, ref localGMTOffset, complianceSlidingWindow, ref lastComplianceEndTime);
            }
        }

        /// <summary>
        /// A ClientRequestSlidingWindow of MinValue means no window was requested, so the
        /// definition's own SlidingWindow is used; any other value overrides it. The real-time and
        /// historical paths read SlidingWindow directly and bypass this choice.
        /// </summary>
        private static PQZTimeSpan GetCorrectSlidingWindow(ComplianceData complianceClass)
        {
            PQZTimeSpan complianceSlidingWindow;
            if (complianceClass.ClientRequestSlidingWindow == PQZTimeSpan.MinValue)
            {
                complianceSlidingWindow = complianceClass.SlidingWindow;
            }
            else
            {
                complianceSlidingWindow = complianceClass.ClientRequestSlidingWindow;
            }

            return complianceSlidingWindow;
        }

        /// <summary>
        /// Adjusts the anchor only for windows longer than one day. With week sync requested,
        /// FindSyncForSlidingWindowAboveDay moves it. Otherwise it moves forward one day when that
        /// does not pass CompStartTime: for example, with a 2-day window, an anchor of 9 Mar 22:00
        /// and a start of 10 Mar 23:00, the anchor becomes 10 Mar 22:00.
        /// </summary>
        private static void ChangeComplianceStartForBiggerThanDaySlidingWindow(bool syncToFirstDayOfTheWeek, PQZDateTime CompStartTime, PQZTimeSpan complianceSlidingWindow, TimeSpan GMTOffset, PQZTimeSpan syncByTimeSinceMidnightOfComp, ref PQZDateTime complianceStartDay)
        {
            PQZTimeSpan oneDayPQZTimeSpan = PQZTimeSpan.FromDays(1);
            if (oneDayPQZTimeSpan < complianceSlidingWindow)
            {
                // if client request to sync to the first day of the week
                if (syncToFirstDayOfTheWeek)
                {
                    complianceStartDay = FindSyncForSlidingWindowAboveDay(complianceSlidingWindow, syncByTimeSinceMidnightOfComp, complianceStartDay, GMTOffset);
                }
                else
                {
                    if (complianceStartDay + oneDayPQZTimeSpan <= CompStartTime)
                    {
                        complianceStartDay = complianceStartDay + oneDayPQZTimeSpan;
                    }
                }
            }
        }

        /// <summary>
        /// For a window of exactly seven days, the anchor is stepped back in local time to the
        /// configured first weekday and converted back to UTC. Any other window longer than a day
        /// is anchored at 1970-01-01 at the sync time, so its slots count from that date. For
        /// example, an anchor of Thu 22:00 UTC at GMT+2 is Fri 00:00 local; with Monday first it
        /// becomes Mon 00:00 local, returned as Sun 22:00 UTC.
        /// </summary>
        private static PQZDateTime FindSyncForSlidingWindowAboveDay(PQZTimeSpan complianceSlidingWindow, PQZTimeSpan syncByTimeSinceMidnightOfComp, PQZDateTime complianceStartDay, TimeSpan utcOffset)
        {
            // Week...
            if (PQZTimeSpan.FromDays(7) == complianceSlidingWindow)
            {
                PQZTimeSpan timeZoneOffset = PQZTimeSpan.FromMinutes(utcOffset.TotalMinutes);
                // CurrentCulture is the calling thread's culture, so the LanguageDefault choice
                // can vary with the thread that runs the calculation.
                var cultureInfo = CultureInfo.CurrentCulture;
              
                DayOfWeek weekStartsAt = DayOfWeek.Sunday;

                switch (LocalizationSettings.Instance.WeekStartsAt)
                {
                    case WeekStartsAtEnum.LanguageDefault:
                        weekStartsAt = cultureInfo.DateTimeFormat.FirstDayOfWeek;
                        break;
                    case WeekStartsAtEnum.Sunday:
                        weekStartsAt = DayOfWeek.Sunday;
                        break;
                    case WeekStartsAtEnum.Monday:
                        weekStartsAt = DayOfWeek.Monday;
                        break;
                }


                complianceStartDay = complianceStartDay + timeZoneOffset;
                // The loop does all its work in its header. Since weekdays repeat every seven
                // days, it takes at most six steps.
                for (; complianceStartDay.DayOfWeek != weekStartsAt; complianceStartDay = complianceStartDay.AddDays(-1))
                {

                }

                complianceStartDay = complianceStartDay - timeZoneOffset;
            }
            else // Month...
            {
                // The incoming anchor's date is discarded; only the hours, minutes and seconds of
                // the sync time are kept.
                complianceStartDay = new PQZDateTime(1970, 1, 1, syncByTimeSinceMidnightOfComp.Hours, syncByTimeSinceMidnightOfComp.Minutes, syncByTimeSinceMidnightOfComp.Seconds);
            }
            return complianceStartDay;
        }

        protected override void OnStart()
        {
            // Start main service operation
             RunOperation((int)FENROBEXComplianceManagerOperation.ComplianceCalc);
        }

        /// <summary>
        /// One pass of the periodic operation. For each virtual and physical component that is
        /// Started and whose last OnlineFlag configuration is 0, it gathers the due evaluations and
        /// queues one background calculation per entry. A null map ends the pass, a stopped service
        /// ends it between components, and an exception for one component is swallowed so the
        /// others still run.
        /// </summary>
        private void ComplianceOpp()
        {
            if (_CurrentlyCalcCompliance == false)
            {
                _CurrentlyCalcCompliance = true;
                try
                {

                    if (_complianceNameToComplianceObjMap == null)
                    {
                        return;
                    }

                    List<FENROBEXLocalComponent>      physicalComponentList = SolsaVelsManager.Instance.GetVirtualAndPhysicalComponents();
                    foreach (FENROBEXLocalComponent realComp in physicalComponentList)
                    {
                        try
                        {
                            if (_serviceStatus == FENROBEXServiceStatusEnum.ServiceStopped)
                            {
                                break;
                            }

                            // Components that are not Started are skipped without reading their
                            // configuration.
                            if (realComp.CompStatus != ComponentStatus.Started)
                            {
                                continue;
                            }

                            byte onlineFlag;
                            // A component with no OnlineFlag configuration is skipped.
                            if (realComp.TryGetLastConfiguration<byte>(StandardConfigurationEnum.OnlineFlag, out onlineFlag) == false)
                            {
                                continue;
                            }

                            if (onlineFlag == 0)
                            {
                                // Get compliances to calculate
                                var complianceEndTimeListTuple = GetComponentComplianceMeasurePointAndTimeListForRealTime(realComp);
                                // Each entry carries its definition, point, topology, nominal and
                                // end time. These were fixed when the entry was chosen, so the
                                // queued task does not look them up again.
                                foreach (var complianceEndTimeListTupleItem in complianceEndTimeListTuple)
                                {
                                    var compliance = complianceEndTimeListTupleItem.ComplianceDataClass;
                                    var networkNominal = complianceEndTimeListTupleItem.NetworkNominal;
                                    uint network = complianceEndTimeListTupleItem.ComplianceMeasuredPoint.Network;
                                    uint feeder = complianceEndTimeListTupleItem.ComplianceMeasuredPoint.Feeder;
                                    uint source = complianceEndTimeListTupleItem.ComplianceMeasuredPoint.Source;
                                    var topology = complianceEndTimeListTupleItem.ComplianceTopology;
                                    var endDateTime = complianceEndTimeListTupleItem.ComplianceEndTime;
                                    CalcCompliance(realComp, compliance, networkNominal, network, feeder, source, topology, endDateTime);
                                }
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
                catch
                {

                }
                finally
                {
                    // Cleared in finally so an exception or early return cannot leave later ticks
                    // blocked. The queued tasks may still be running after it is cleared.
                    _CurrentlyCalcCompliance = false;
                }
            }
        }

        /// <summary>
        /// Queues CalculateAndStoreCompliance with Task.Factory.StartNew and returns at once. The
        /// task is not awaited, so exceptions inside it are not observed by this caller.
        /// </summary>
        private void CalcCompliance(    FENROBEXLocalComponent localComponent, ComplianceData compliance, float networkNominal,
                                        uint network, uint feeder, uint source, TopologyEnum complianceTopologyEnum, PQZDateTime endDateTime)
        {
            Task.Factory.StartNew(() => { CalculateAndStoreCompliance( localComponent, compliance, networkNominal, network, feeder, source, complianceTopologyEnum, endDateTime); });
        }

        /// <summary>
        /// Runs one evaluation ending at endDateTime for a point, raises a system event depending
        /// on the result, and stores the chapter summary and the deflated full summary. startTime
        /// starts at MinValue and is filled by the engine through ref; that value becomes the
        /// stored start tick and appears in the event data. The historical file path calls this
        /// directly and waits for it.
        /// </summary>
        private void CalculateAndStoreCompliance(   FENROBEXLocalComponent comp, ComplianceData compliance, float networkNominal,
                                                    uint network, uint feeder, uint source, TopologyEnum complianceTopologyEnum, PQZDateTime endDateTime)
        {
            var result = ComplianceResultEnum.Error;
            PQZDateTime startTime = PQZDateTime.MinValue;
            LogData logData = new LogData();
            var complianceClassResult = PowerQualityEngine.CheckCompliance(comp, compliance, networkNominal, network, feeder, source,
                                                                            complianceTopologyEnum, logData, endDateTime, false, ref startTime, ref result,
                                                                            userSelectedFlaggedTimeRangeInTicksList: null, isFromHistoricalCalculation: true);

            if (complianceClassResult.Result == ComplianceResultEnum.ErrorOnDecideTotalResult)
            {
                // we want to know on cases that the decide total result is error ( i.e not decided in the regular way out of 5 possible results)
                LogComplianceError(logData, complianceClassResult, ComplianceResultEnum.ErrorOnDecideTotalResult);
            }

            // Success raises a ComplianceCalculated event whose data list holds the code, start
            // and end as strings.
            if (result == ComplianceResultEnum.Success)
            {
                var configs = new ConfigurationParameterAndValueContainer();
                var complianceTypeValue = new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string>() { compliance.ComplianceCode, startTime.ToString(), endDateTime.ToString() });
                configs.Add(StandardConfigurationEnum.PQZParserCompliance, complianceTypeValue);
                var evt = new SystemEvent(comp.CompGuid, EventClass.ComplianceCalculated, PQZDateTime.UtcNowTelroLor, configs, 30, string.Empty);
                FENROBEXEventManager.Instance.RaiseAndStoreEvent(evt);
            }
            else
            {
                switch (result)
                {
                     // we do not want to raise event in these cases!

                    case ComplianceResultEnum.Error:
                    case ComplianceResultEnum.NotCompliance:
                        break;
                    // Every result other than Success, Error and NotCompliance, for example
                    // NoData, raises a Compliance event whose data list also carries the result
                    // name.
                    default:
                        var configs = new ConfigurationParameterAndValueContainer();
                        var complianceTypeValue = new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string>() { compliance.ComplianceCode, startTime.ToString(), endDateTime.ToString(), result.ToString()});
                        configs.Add(StandardConfigurationEnum.PQZParserCompliance, complianceTypeValue);
                        var evt = new SystemEvent(comp.CompGuid, EventClass.Compliance, PQZDateTime.UtcNowTelroLor, configs, 30, string.Empty);
                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(evt);
                        break;
                }
            }

            // The summary is stored whatever the result, including Error. The full summary is
            // deflated, while the chapter summary stays a plain string.
            string       returnComplianceFullSummaryXML = PowerQualityUtility.GetXMLComplianceFullSummaryString(complianceClassResult, true);
            
            string       returnComplianceCompSummaryZip        = PowerQualityUtility.GetXMLOnlyChapterSummaryString(complianceClassResult, true);
            byte[]      returnComplianceFullSummaryXMLZip      = DeflateCompression.ZipStr(returnComplianceFullSummaryXML);
            // Each value goes into a one-element list because InsertOrUpdateCompliance takes
            // parallel lists. The entry is stored under the definition's ComplianceCode, whereas
            // CalculateAndStoreCompliancesInTimeRange stores under the name it was given.
            comp.InsertOrUpdateCompliance(compliance.ComplianceCode, new List<long>() {startTime.TicksTelroLor}, new List<long>() {endDateTime.TicksTelroLor}, source, feeder, network, new List<string>() { returnComplianceCompSummaryZip}, new List<byte[]>(){returnComplianceFullSummaryXMLZip});
        }

        /// <summary>
        /// Logs the engine's message together with a trimmed XML summary. The summary is a copy of
        /// the header with only the first parameter whose result equals errToCompareWith and, for a
        /// statistic parameter, only its first rule summary. Failures while building or serializing
        /// it are caught, and their message is logged instead.
        /// </summary>
        private void LogComplianceError(LogData logData, ComplianceSummary complianceClassResult, ComplianceResultEnum errToCompareWith)
        {
            try
            {
                ComplianceSummary summaryWithOnlyFailStatistics = new ComplianceSummary(
                                                                complianceClassResult.ComplianceName,
                                                                complianceClassResult.Result,
                                                                complianceClassResult.DataAvailablePercent,
                                                                complianceClassResult.ReportImagePath,
                                                                complianceClassResult.ComplianceEvaluationPeriod,
                                                                complianceClassResult.ComplianceVersion,
                                                                complianceClassResult.StartComplianceTime,
                                                                complianceClassResult.EndComplianceTime,
                                                                complianceClassResult.NetworkNominal,
                                                                complianceClassResult.Network,
                                                                complianceClassResult.Feeder,
                                                                complianceClassResult.Source,
                                                                complianceClassResult.ComplianceTopology,
                                                                complianceClassResult.SlidingWindow,
                                                                complianceClassResult.IsNeedTotalEventsTableSummary,
                                                                complianceClassResult.IntervalResultBasedOnDataExistance,
                                                                new List<ComplianceBaseParamSummary>(),
                                                                complianceClassResult.ComplianceAdditionalData);

                foreach (ComplianceBaseParamSummary paramSummary in complianceClassResult.ParamsSummaryList)
                {
                    if (paramSummary.ComplianceResultType == errToCompareWith)
                    {
                        if (paramSummary is ComplianceStatisticParamSummary)
                        {
                            ComplianceStatisticParamSummary statParamsSummary = paramSummary as ComplianceStatisticParamSummary;

                            // For example, a statistic parameter with three rule summaries is
                            // logged with only the first; the other fields are copied unchanged.
                            if (statParamsSummary.StatisticRulesSummaryList.Count > 1)
                            {
                                statParamsSummary = new ComplianceStatisticParamSummary(
                                                             statParamsSummary.SyncIntervalToComplianceTimeRangeMap,
                                                             statParamsSummary.ComplianceResultType,
                                                             statParamsSummary.DataAvailablePercent,
                                                             statParamsSummary.ParamCode,
                                                             statParamsSummary.ParamDisplayName,
                                                             statParamsSummary.IsObservationPeriodExist,
                                                             statParamsSummary.ObservationPeriod,
                                                             statParamsSummary.InfoForChartList,
                                                             new List<ComplianceStatisticRuleSummary> { statParamsSummary.StatisticRulesSummaryList.First() },
                                                             statParamsSummary.IsShowSummaryTable,
                                                             statParamsSummary.ShowingResultCondition);
                            }

                            summaryWithOnlyFailStatistics.ParamsSummaryList.Add(statParamsSummary);
                        }
                        else
                        {
                            summaryWithOnlyFailStatistics.ParamsSummaryList.Add(paramSummary);
                        }
                        // Stops at the first matching parameter, so later failing parameters do
                        // not appear in the log.
                        break;
                    }
                }

                string complianceClassResultXML = PowerQualityUtility.GetXMLComplianceFullSummaryString(summaryWithOnlyFailStatistics, true);
                WriteMessageLog(logData.LogMessage + ": " + Environment.NewLine + complianceClassResultXML, logData.LogType);
            }
            catch (Exception ex)
            {
                WriteMessageLog(logData.LogMessage + ": " + Environment.NewLine + ex.Message, logData.LogType);
            }

        }

        /// <summary>
        /// Runs one evaluation for a point over start to end, using the nominal and topology
        /// configured in the second before the end. If none is configured, a ConfigNotExist no-data
        /// summary is returned without calling the engine, even when the client supplied values.
        /// When the client supplies values, they are used instead, and ErrorOnDecideTotalResult
        /// outcomes are logged on both paths.
        /// </summary>
        private ComplianceSummary RunComplianceOnComponent(FENROBEXLocalComponent comp, string complianceType,
                                                        uint source, uint network, uint feeder,
                                                        long startTime, long endTime,
                                                        bool isNominalAndTopologyDefinedByClient, double definedNetworkNominal, byte definedTopology,
                                                        ConfigurationParameterAndValue timeShiftConfig)
        {
            ComplianceData complianceClass = null;
            ComplianceSummary complianceClassResult;
            if (_complianceNameToComplianceObjMap.TryGetValue(complianceType, out complianceClass) == false)
            {
                throw new Exception("The type of compliance does not exist in server!");
            }

            ComplianceResultEnum complianceResult = ComplianceResultEnum.Error;
            PQZDateTime  startTimePQZDateTime = new PQZDateTime(startTime);
            PQZDateTime  endTimePQZDateTime = new PQZDateTime(endTime);
            double       networkNominal = 0.0;
            TopologyEnum topology;

            // get networkNominalVal and topology Type for the given measure point

            if (comp.TryGetNetworkNominalAndTopologyForNetworkInTimeStamp(networkID: network,
                                                             feederID: feeder,
                                                            startTimeTicks: endTime - PQZTimeSpan.FromSeconds(1).TicksTelroLor,
                                                            endTimeTicks: endTime,
                                                            networkNominal: out networkNominal,
                                                            complianceTopologyType: out topology,
                                                            isPreferLineToLine: true) == false)
            {
                // if Nominal Voltage cannot be defined because no configuration has been sent
                // then no analysis can be done, so we setup a Nominal Voltage of null, which
                // will return a no Data compliance

                return BuildFullNoDataComplianceSummary(complianceType, source, network, feeder, startTime, endTime, complianceClass);
            }

            if (isNominalAndTopologyDefinedByClient == true)
            {
                LogData logData              = new LogData();
                // The client sends the topology as a byte, which is cast straight to TopologyEnum
                // without a range check.
                TopologyEnum topologyFromClient = (TopologyEnum)definedTopology;
                complianceClassResult = PowerQualityEngine.CheckCompliance(comp, complianceClass, (float)definedNetworkNominal, 
                                                                            network, feeder, source, topologyFromClient, logData, endTimePQZDateTime,
                                                                            true, ref startTimePQZDateTime, ref complianceResult, null, false,
                                                                            timeShiftConfig: timeShiftConfig);
                if (complianceClassResult.Result == ComplianceResultEnum.ErrorOnDecideTotalResult)
                {
                    // we want to know on cases that the decide total result is error ( i.e not decided in the regular way out of 5 possible results)
                    LogComplianceError(logData, complianceClassResult, ComplianceResultEnum.ErrorOnDecideTotalResult);
                }

                // The summary is flagged when either value differs, for example a client nominal
                // of 231 against a configured 230. An equal nominal with a different topology also
                // sets it false.
                if (definedNetworkNominal != networkNominal ||
                    topologyFromClient != topology)
                {
                    complianceClassResult.IsComplianceRunOnRightNetworkNominalAndTopology = false;
                }
            }
            else
            {
                LogData logData = new LogData();
                complianceClassResult = PowerQualityEngine.CheckCompliance(comp, complianceClass, (float)networkNominal, network, feeder, source, topology,
                                                                            logData, endTimePQZDateTime, true, ref startTimePQZDateTime, ref complianceResult, null, false,
                                                                            timeShiftConfig: timeShiftConfig);
                if (complianceClassResult.Result == ComplianceResultEnum.ErrorOnDecideTotalResult)
                {
                    // we want to know on cases that the decide total result is error ( i.e not decided in the regular way out of 5 possible results)
                    LogComplianceError(logData, complianceClassResult, ComplianceResultEnum.ErrorOnDecideTotalResult);
                }
            }

            return complianceClassResult;
        }

        /// <summary>
        /// Returns full-summary XML for the two-component evaluation. When either side lacks a
        /// configured nominal it returns a ConfigNotExist placeholder instead. The same source ID
        /// and the single topology are used for both sides, while each side keeps its own network,
        /// feeder, nominal and period.
        /// </summary>
        private string RunPriredorComplianceOnComponent(FENROBEXLocalComponent preProdComp, FENROBEXLocalComponent prodComp, ComplianceData complianceClass,
                                                              bool isConfigExistForTimeRange, uint source, uint preProdNetwork, uint preProdFeeder,
                                                              uint prodNetwork, uint prodFeeder, float preProdNetworkNominal, float prodNetworkNominal,
                                                              long preProdStartTime, long preProdEndTime, long prodStartTime, long prodEndTime,
                                                              TopologyEnum complianceTopologyType, ConfigurationParameterAndValue timeShiftConfig)
        {
            ComplianceSummary complianceClassResult;

            ComplianceResultEnum result = ComplianceResultEnum.Error;
            if (isConfigExistForTimeRange == false)
            {
            
                complianceClassResult = BuildFullNoDataPriredorComplianceSummary(complianceClass.ComplianceCode, preProdNetworkNominal, prodNetworkNominal, source, preProdNetwork, preProdFeeder, prodNetwork, prodFeeder,
                                                                                              preProdStartTime, preProdEndTime, prodStartTime, prodEndTime, complianceClass);

            }
            else
            {
                LogData logData = new LogData();
                complianceClassResult = PowerQualityTwoComponents.CheckCompliance(preProdComp, prodComp, complianceClass, (float)preProdNetworkNominal, prodNetworkNominal,
                    preProdNetwork, preProdFeeder, source, prodNetwork, prodFeeder, source, complianceTopologyType, complianceTopologyType,
                                                                                   logData, new PQZDateTime(preProdStartTime), new PQZDateTime(preProdEndTime), new PQZDateTime(prodStartTime), new PQZDateTime(prodEndTime), true,
                                                                                   ref result, null,
                                                                                   timeShiftConfig: timeShiftConfig);

                if (complianceClassResult.Result == ComplianceResultEnum.ErrorOnDecideTotalResult)
                {
                    // we want to know on cases that the decide total result is error ( i.e not decided in the regular way out of 5 possible results)
                    LogComplianceError(logData, complianceClassResult, ComplianceResultEnum.ErrorOnDecideTotalResult);
                }
            }

            return PowerQualityUtility.GetXMLComplianceFullSummaryString(complianceClassResult, true);
        }

        /// <summary>
        /// Builds a summary shaped like a real result but empty. Each definition parameter gets
        /// NoData rule summaries for every statistic rule and NoData summaries for every event
        /// rule. The summary type follows which rule lists are non-empty, and the overall result is
        /// ConfigNotExist with a NaN nominal and CommonAll topology.
        /// </summary>
        private ComplianceSummary BuildFullNoDataComplianceSummary(string complianceType, uint source, uint network,
                                                                   uint feeder, long startTime, long endTime,
                                                                   ComplianceData complianceClass)
        {
            PQZDateTime startTimePQZDateTime = new PQZDateTime(startTime);
            PQZDateTime endTimePQZDateTime = new PQZDateTime(endTime);

            List<ComplianceBaseParamSummary> complianceParamSummaryList = new List<ComplianceBaseParamSummary>();

            foreach (var complianceParam in complianceClass.ComplianceParamList)
            {
                ComplianceBaseParamSummary compParamSummary = null;

                List<ComplianceStatisticRuleSummary> statisticRuleSummaryList = new List<ComplianceStatisticRuleSummary>();


                foreach (var statisticRuleAndParams in complianceParam.ListOfStatisticRuleAndParams)
                {
                    ComplianceStatisticRuleSummary compStatisticRuleSummary;

                    // Only the first entry at each level is used, so the placeholder shows the
                    // limits of the first nominal range and the first value range defined for the
                    // rule.
                    var dictComplianceNominalRangeAndPhaseToRuleStatistic = statisticRuleAndParams.StatisticRuleDictionary.First();
                    var dictValRangeToRuleStatistic = dictComplianceNominalRangeAndPhaseToRuleStatistic.Value.First();
                    foreach (var ruleStatistic in dictValRangeToRuleStatistic.Value)
                    {
                        var ruleType = ruleStatistic.RuleType;
                        switch (ruleType)
                        {
                            case StatisticRuleEnum.Interval:
                                // Limits come from the rule and appear as both the high and the
                                // low RuleLimit; every measured field is NaN or zero.
                                RuleIntervals ruleIntervals = ruleStatistic as RuleIntervals;

                                Dictionary<MeasurementParameterBase, StatisticSummary> statisticExistResultParamsSummaryDictionary =
                                                new Dictionary<MeasurementParameterBase, StatisticSummary>();

                                // Declared inside the first case but reused by later cases, since
                                // all cases of a switch share one scope.
                                KeyValuePair<TopologyEnum, List<MeasurementParameterBase>>  pair = statisticRuleAndParams.TopologyToParamListMap.First();

                                foreach (MeasurementParameterBase measurementParameterBase in pair.Value)
                                {
                                    RuleLimit highRuleLimit = new RuleLimit(ruleIntervals.HighLimit, float.NaN, statisticRuleAndParams.ComplianceLimitType, complianceParam.RuleLimitTypeForStatisticPresentation, complianceParam.RuleLimitTypeForStatisticChart);
                                    RuleLimit lowRuleLimit = new RuleLimit(ruleIntervals.LowLimit, float.NaN, statisticRuleAndParams.ComplianceLimitType, complianceParam.RuleLimitTypeForStatisticPresentation, complianceParam.RuleLimitTypeForStatisticChart);
                                    IntervalSummary intervalSummary = new IntervalSummary(
                                                                                    ComplianceResultEnum.NoData,
                                                                                    0,
                                                                                    0,
                                                                                    float.NaN,
                                                                                    float.NaN,
                                                                                    ComplianceResultEnum.NoData,
                                                                                    float.NaN,
                                                                                    float.NaN,
                                                                                    -1,
                                                                                    0,
                                                                                    0,
                                                                                    0,
                                                                                    0,
                                                                                    float.NaN,
                                                                                    lowRuleLimit,
                                                                                    highRuleLimit);
                                    statisticExistResultParamsSummaryDictionary.Add(measurementParameterBase, intervalSummary);
                                }


                                // The third argument is the rule's TimePercentLimit here; the
                                // probability case passes ProbPercentile, and the failure-counter
                                // and category cases pass 0.
                                compStatisticRuleSummary = new ComplianceStatisticRuleSummary(
                                                                ComplianceResultEnum.NoData,
                                                                0,
                                                                ruleIntervals.TimePercentLimit,
                                                                new TimeRange(startTimePQZDateTime, endTimePQZDateTime),
                                                                statisticExistResultParamsSummaryDictionary);

                                statisticRuleSummaryList.Add(compStatisticRuleSummary);
                                break;
                            case StatisticRuleEnum.IntervalByTarget:
                                RuleIntervalsByTarget ruleIntervalsByTarget = ruleStatistic as RuleIntervalsByTarget;

                                Dictionary<MeasurementParameterBase, StatisticSummary> intervalByTrSummaryDictionary =
                                                new Dictionary<MeasurementParameterBase, StatisticSummary>();

                                pair = statisticRuleAndParams.TopologyToParamListMap.First();

                                foreach (MeasurementParameterBase measurementParameterBase in pair.Value)
                                {
                                    RuleLimit highRuleLimit = new RuleLimit(ruleIntervalsByTarget.HighLimit, float.NaN, statisticRuleAndParams.ComplianceLimitType, complianceParam.RuleLimitTypeForStatisticPresentation, complianceParam.RuleLimitTypeForStatisticChart);
                                    RuleLimit lowRuleLimit = new RuleLimit(ruleIntervalsByTarget.LowLimit, float.NaN, statisticRuleAndParams.ComplianceLimitType, complianceParam.RuleLimitTypeForStatisticPresentation, complianceParam.RuleLimitTypeForStatisticChart);
                                    RuleLimit targetRuleLimit = new RuleLimit(ruleIntervalsByTarget.HighLimitByTarget, float.NaN, statisticRuleAndParams.ComplianceLimitType, complianceParam.RuleLimitTypeForStatisticPresentation, complianceParam.RuleLimitTypeForStatisticChart);
                                    RuleLimit targetLowRuleLimit = new RuleLimit(ruleIntervalsByTarget.LowLimitByTarget, float.NaN, statisticRuleAndParams.ComplianceLimitType, complianceParam.RuleLimitTypeForStatisticPresentation, complianceParam.RuleLimitTypeForStatisticChart);
                                    IntervalByTargetSummary intervalByTargetSummary = new IntervalByTargetSummary(
                                                                                                ComplianceResultEnum.NoData,
                                                                                                0,
                                                                                                0,
                                                                                                float.NaN,
                                                                                                float.NaN,
                                                                                                ComplianceResultEnum.NoData,
                                                                                                float.NaN,
                                                                                                float.NaN,
                                                                                                -1,
                                                                                                0,
                                                                                                0,
                                                                                                0,
                                                                                                0,
                                                                                                0,
                                                                                                0,
                                                                                                float.NaN,
                                                                                                lowRuleLimit,
                                                                                                highRuleLimit,
                                                                                                targetLowRuleLimit,
                                                                                                targetRuleLimit);
                                    intervalByTrSummaryDictionary.Add(measurementParameterBase, intervalByTargetSummary);
                                }


                                compStatisticRuleSummary = new ComplianceStatisticRuleSummary(
                                                                ComplianceResultEnum.NoData,
                                                                0,
                                                                ruleIntervalsByTarget.TimePercentLimit,
                                                                new TimeRange(startTimePQZDateTime, endTimePQZDateTime),
                                                                intervalByTrSummaryDictionary);

                                statisticRuleSummaryList.Add(compStatisticRuleSummary);
                                break;
                            case StatisticRuleEnum.Probability:
                                RuleProb ruleProb = ruleStatistic as RuleProb;
                                Dictionary<MeasurementParameterBase, StatisticSummary> probExistResultParamsSummaryDictionary =
                                                new Dictionary<MeasurementParameterBase, StatisticSummary>();

                                pair = statisticRuleAndParams.TopologyToParamListMap.First();
                                foreach (MeasurementParameterBase measurementParameterBase in pair.Value)
                                {
                                    RuleLimit highRuleLimit = new RuleLimit(ruleProb.HighLimit, float.NaN, statisticRuleAndParams.ComplianceLimitType, complianceParam.RuleLimitTypeForStatisticPresentation, complianceParam.RuleLimitTypeForStatisticChart);
                                    RuleLimit lowRuleLimit = new RuleLimit(ruleProb.LowLimit, float.NaN, statisticRuleAndParams.ComplianceLimitType, complianceParam.RuleLimitTypeForStatisticPresentation, complianceParam.RuleLimitTypeForStatisticChart);
                                    ProbSummary prob = new ProbSummary(
                                                                            ComplianceResultEnum.NoData,
                                                                            0,
                                                                            0,
                                                                            float.NaN,
                                                                            float.NaN,
                                                                            ComplianceResultEnum.NoData,
                                                                            float.NaN,
                                                                            float.NaN,
                                                                            -1,
                                                                            0,
                                                                            0,
                                                                            0,
                                                                            0,
                                                                            float.NaN,
                                                                            lowRuleLimit,
                                                                            highRuleLimit);
                                    probExistResultParamsSummaryDictionary.Add(measurementParameterBase, prob);
                                }


                                compStatisticRuleSummary = new ComplianceStatisticRuleSummary(
                                                                ComplianceResultEnum.NoData,
                                                                0,
                                                                ruleProb.ProbPercentile,
                                                                new TimeRange(startTimePQZDateTime, endTimePQZDateTime),
                                                                probExistResultParamsSummaryDictionary);

                                statisticRuleSummaryList.Add(compStatisticRuleSummary);
                                break;
                            case StatisticRuleEnum.FailureCounter:
                                RuleSequence ruleSequence = ruleStatistic as RuleSequence;
                                Dictionary<MeasurementParameterBase, StatisticSummary> sequenceExistResultParamsSummaryDictionary =
                                                new Dictionary<MeasurementParameterBase, StatisticSummary>();

                                pair = statisticRuleAndParams.TopologyToParamListMap.First();

                                foreach (MeasurementParameterBase measurementParameterBase in pair.Value)
                                {
                                    RuleLimit highRuleLimit = new RuleLimit(ruleSequence.HighLimit, float.NaN, statisticRuleAndParams.ComplianceLimitType, complianceParam.RuleLimitTypeForStatisticPresentation, complianceParam.RuleLimitTypeForStatisticChart);
                                    RuleLimit lowRuleLimit = new RuleLimit(ruleSequence.LowLimit, float.NaN, statisticRuleAndParams.ComplianceLimitType, complianceParam.RuleLimitTypeForStatisticPresentation, complianceParam.RuleLimitTypeForStatisticChart);
                                    SequenceSummary seq = new SequenceSummary(
                                                                                ComplianceResultEnum.NoData,
                                                                                0,
                                                                                0,
                                                                                ruleSequence.ConsecutiveFailureLimit,
                                                                                0,
                                                                                float.NaN,
                                                                                float.NaN,
                                                                                ComplianceResultEnum.NoData,
                                                                                float.NaN,
                                                                                float.NaN,
                                                                                0,
                                                                                0,
                                                                                0,
                                                                                0,
                                                                                0,
                                                                                0,
                                                                                lowRuleLimit,
                                                                                highRuleLimit);
                                    sequenceExistResultParamsSummaryDictionary.Add(measurementParameterBase, seq);
                                }


                                compStatisticRuleSummary = new ComplianceStatisticRuleSummary(
                                                                    ComplianceResultEnum.NoData,
                                                                    0,
                                                                    0,
                                                                    new TimeRange(startTimePQZDateTime, endTimePQZDateTime),
                                                                    sequenceExistResultParamsSummaryDictionary);

                                statisticRuleSummaryList.Add(compStatisticRuleSummary);
                                break;
                            // The braces give this case its own scope for its dictionary, while it
                            // still reuses the shared pair variable.
                            case StatisticRuleEnum.CategoryInIntervals:
                                {
                                    Dictionary<MeasurementParameterBase, StatisticSummary> catExistResultParamsSummaryDictionary =
                                                new Dictionary<MeasurementParameterBase, StatisticSummary>();
                                    pair = statisticRuleAndParams.TopologyToParamListMap.First();
                                    foreach (MeasurementParameterBase measurementParameterBase in pair.Value)
                                    {
                                        CategorySummary cat = new CategorySummary(
                                                                                ComplianceResultEnum.NoData,
                                                                                0,
                                                                                0,
                                                                                float.NaN,
                                                                                float.NaN,
                                                                                0,
                                                                                0,
                                                                                0);
                                        catExistResultParamsSummaryDictionary.Add(measurementParameterBase, cat);
                                    }

                                    compStatisticRuleSummary = new ComplianceStatisticRuleSummary(
                                                                        ComplianceResultEnum.NoData,
                                                                        0,
                                                                        0,
                                                                        new TimeRange(startTimePQZDateTime, endTimePQZDateTime),
                                                                        catExistResultParamsSummaryDictionary);

                                    statisticRuleSummaryList.Add(compStatisticRuleSummary);
                                    break;
                                }
                        }
                    }
                }


                List<EventBaseSummary> EventBaseSummaryList = new List<EventBaseSummary>();

                foreach (var evRuleAndEv in complianceParam.ListOfEventRuleAndEvent)
                {
                    // The rule type is read from the first nominal-range entry only. Only Events
                    // and Delta produce a summary object.
                    var ruleType = evRuleAndEv.ComplianceNominalRangeToEventBaseRuleMap.First().Value.RuleType;
                    EventBaseSummary summary = null;

                    switch (ruleType)
                    {
                        case EventRuleEnum.Events:
                            var ruleEvent = evRuleAndEv.ComplianceNominalRangeToEventBaseRuleMap.First().Value as RuleEvent;
                            summary = new EventSummary(
                                                        ComplianceResultEnum.NoData,
                                                        ruleEvent.EventLimitCounter,
                                                        0,
                                                        null,
                                                        ruleEvent.DownLimit,
                                                        ruleEvent.UpLimit,
                                                        ruleEvent.MinDurationMilliSec,
                                                        ruleEvent.MaxDurationMilliSec,
                                                        ruleEvent.DeviationRangeType,
                                                        ruleEvent.DurationRangeType,
                                                        startTimePQZDateTime.TicksTelroLor,
                                                        endTimePQZDateTime.TicksTelroLor,
                                                        String.Empty);
                            break;
                        case EventRuleEnum.Delta:
                            {
                                var ruleDeltaEvent = evRuleAndEv.ComplianceNominalRangeToEventBaseRuleMap.First().Value as RuleEventDelta;
                                summary = new EventDeltaSummary(
                                                                    ComplianceResultEnum.NoData,
                                                                    ruleDeltaEvent.EventLimitCounter,
                                                                    0,
                                                                    null,
                                                                    ruleDeltaEvent.MinDeltaLimit,
                                                                    ruleDeltaEvent.MaxDeltaLimit,
                                                                    ruleDeltaEvent.DeviationRangeType,
                                                                    startTimePQZDateTime.TicksTelroLor,
                                                                    endTimePQZDateTime.TicksTelroLor,
                                                                    String.Empty);
                                break;
                            }
                    }

                    EventBaseSummaryList.Add(summary);
                }

                // Parameters with both rule kinds get a combined summary. The observation flag is
                // true whenever ObservationPeriod is not MinValue.
                if (complianceParam.ListOfStatisticRuleAndParams.Count > 0 && complianceParam.ListOfEventRuleAndEvent.Count > 0)
                {
                    compParamSummary = new ComplianceStatisticAndEventParamSummary(startTimePQZDateTime.TicksTelroLor, endTimePQZDateTime.TicksTelroLor,
                                                                                ComplianceResultEnum.NoData, 0, complianceParam.ComplianceParamCode,
                                                                                complianceParam.ComplianceParamDisplayName,
                                                                                statisticRuleSummaryList,
                                                                                EventBaseSummaryList,
                                                                                complianceParam.ObservationPeriod == PQZTimeSpan.MinValue ? false : true,
                                                                                complianceParam.ObservationPeriod,
                                                                                ShowingResultSummaryConditionEnum.AlwaysShow,
                                                                                isSectionsExist: false);
                }
                else if (EventBaseSummaryList.Count > 0)
                {

                    bool isObservationPeriodCompliance = complianceParam.ObservationPeriod == PQZTimeSpan.MinValue ? false : true;
                    Dictionary<int, string> nominalToTotalEventNumLimitInTimeRangeMap = null;
                    bool isEventRuleHasSectionName = false;

                    // Only the first event summary's SectionName decides whether the parameter
                    // reports sections.
                    if (string.IsNullOrEmpty(EventBaseSummaryList[0].SectionName) == false)
                    {
                        isEventRuleHasSectionName = true;
                    }


                    ShowingResultSummaryConditionEnum showingResultSummaryConditionEnum = ShowingResultSummaryConditionEnum.AlwaysShow;
                    // For an observation-period parameter with several event rules and a limit
                    // map, the event summaries get RuleID 1 to n and the map gets one entry per
                    // rule plus a total entry at n+1. For example, three rules give IDs 1, 2 and 3
                    // and the total under 4. The individual summaries are then cleared and only
                    // errors in individual events are shown.
                    if (isObservationPeriodCompliance)
                    {
                        if (1 < EventBaseSummaryList.Count)
                        {
                            if (complianceParam.NominalToTotalEventNumLimitInTimeRangeMap != null)
                            {
                                nominalToTotalEventNumLimitInTimeRangeMap = new Dictionary<int, string>();
                                for (int i = 0; i < EventBaseSummaryList.Count; i++)
                                {
                                    // construct event summary Nominal and total number accept to string
                                    EventBaseSummary eventBaseSummary = EventBaseSummaryList[i];
                                    eventBaseSummary.RuleID = i + 1;
                                    nominalToTotalEventNumLimitInTimeRangeMap.Add(eventBaseSummary.RuleID, eventBaseSummary.SectionName);
                                }

                                nominalToTotalEventNumLimitInTimeRangeMap.Add(EventBaseSummaryList.Count + 1, "Common_COMPLIANCE_Total_events");
                            }

                        }

                        showingResultSummaryConditionEnum = ShowingResultSummaryConditionEnum.OnlyErrorsInIndividualEvent;
                        EventBaseSummaryList.Clear();
                    }

                    ////General charts building
                    List<UIElementSummaryInfo> chartList;
                    PowerQualityEngine.BuildChartSummary(complianceParam, out chartList);
                    
                    compParamSummary = new ComplianceEventParamSummary(startTimePQZDateTime.TicksTelroLor, endTimePQZDateTime.TicksTelroLor,
                                                                            ComplianceResultEnum.NoData, complianceParam.ComplianceParamCode,
                                                                            complianceParam.ComplianceParamDisplayName,
                                                                            nominalToTotalEventNumLimitInTimeRangeMap,
                                                                            EventBaseSummaryList,
                                                                            null,
                                                                            isObservationPeriodCompliance,
                                                                            complianceParam.ObservationPeriod,
                                                                            chartList,
                                                                            null ,
                                                                            isEventCountAboveLimit: false,
                                                                            isSectionsExist: isEventRuleHasSectionName,
                                                                            showingResultCondition: showingResultSummaryConditionEnum);
                }
                else
                {
                    // All statistic params has the same periodic
                    if (statisticRuleSummaryList.Count > 0)
                    {
                        // Holds one time range per distinct SyncInterval of the first parameter in
                        // each rule summary, all set to the full start and end. A later rule with
                        // an interval already seen adds nothing.
                        Dictionary<SyncInterval, Tuple<long, long>> dictSyncIntervalToComplianceTimeRange = new Dictionary<SyncInterval, Tuple<long,long>>();
                        for (int i = 0; i < statisticRuleSummaryList.Count; i++)
                        {
                            var keyValuePair = statisticRuleSummaryList[i].ParamToStatisticRes.First();

                            Tuple<long, long> lastTupleTimeRange;
                            if (dictSyncIntervalToComplianceTimeRange.TryGetValue(keyValuePair.Key.SyncInterval, out lastTupleTimeRange) == false)
                            {
                                dictSyncIntervalToComplianceTimeRange.Add(keyValuePair.Key.SyncInterval, new Tuple<long, long>(startTime, endTime));
                            }
                        }

                        List<UIElementSummaryInfo> chartList;

                        // Charts are built for CommonAll, the same topology the placeholder
                        // summary reports.
                        PowerQualityEngine.BuildChartSummary(TopologyEnum.CommonAll, complianceParam, statisticRuleSummaryList, feeder, network, source, out chartList);
                            
                        compParamSummary = new ComplianceStatisticParamSummary(dictSyncIntervalToComplianceTimeRange,
                                                                               ComplianceResultEnum.NoData,
                                                                               0,
                                                                               complianceParam.ComplianceParamCode,
                                                                               complianceParam.ComplianceParamDisplayName,
                                                                               false,
                                                                               complianceParam.ObservationPeriod,
                                                                               chartList,
                                                                               statisticRuleSummaryList,
                                                                               isShowSummaryTable : false, showingResultCondition: ShowingResultSummaryConditionEnum.AlwaysShow);
                    }
                    else
                    {
                        // A parameter with no statistic and no event rules still gets a summary,
                        // marked with the NoData parameter kind.
                        compParamSummary = new ComplianceBaseParamSummary(ComplianceResultEnum.NoData, complianceParam.ComplianceParamCode, complianceParam.ComplianceParamDisplayName, false, complianceParam.ObservationPeriod, ShowingResultSummaryConditionEnum.AlwaysShow, ComplianceParameterEnum.NoData);
                    }
                }

                complianceParamSummaryList.Add(compParamSummary);
            }

            // Callers use this summary when no nominal is configured. The ConfigNotExist result,
            // NaN nominal, zero availability and CommonAll topology reflect that.
            return new ComplianceSummary(complianceType, ComplianceResultEnum.ConfigNotExist, 0, null, complianceClass.EvaluationPeriod, complianceClass.ComplianceVersion, 
                                                                                    startTimePQZDateTime, endTimePQZDateTime, float.NaN, network, feeder, source, TopologyEnum.CommonAll,
                                                                                    complianceClass.SlidingWindow, false, null, complianceParamSummaryList, null);
        }

        /// <summary>
        /// Priredor placeholder: only Priredor rules produce entries. The main time range is the
        /// pre-production period, and the production period is attached as SecondTimeRangeMap.
        /// </summary>
        private ComplianceSummary BuildFullNoDataPriredorComplianceSummary(string complianceType, float preProdNetworkNominal, float prodNetworkNominal, uint source, uint preProdNetwork,
                                                                        uint preProdFeeder, uint prodNetwork, uint prodFeeder, long preProdStartTime, long preProdEndTime,
                                                                        long prodStartTime, long prodEndTime, ComplianceData complianceClass)
        {
            PQZDateTime preProdStartTimePQZDateTime = new PQZDateTime(preProdStartTime);
            PQZDateTime preProdEndTimePQZDateTime   = new PQZDateTime(preProdEndTime);
            PQZDateTime prodStartTimePQZDateTime    = new PQZDateTime(prodStartTime);
            PQZDateTime prodEndTimePQZDateTime      = new PQZDateTime(prodEndTime);

            List<ComplianceBaseParamSummary> complianceParamsSummaryList = new List<ComplianceBaseParamSummary>();

            foreach (var complianceParam in complianceClass.ComplianceParamList)
            {

                ComplianceBaseParamSummary compParamSummary = null;

                List<ComplianceStatisticRuleSummary> statisticRuleSummaryList = new List<ComplianceStatisticRuleSummary>();

                List<UIElementSummaryInfo> chartList;

                foreach (var statisticRuleAndParams in complianceParam.ListOfStatisticRuleAndParams)
                {

                    // As in BuildFullNoDataComplianceSummary, only the first nominal-range and
                    // value-range entries are read. Rule types other than Priredor in that list
                    // are passed over.
                    var dictComplianceNominalRangeAndPhaseToStatistics = statisticRuleAndParams.StatisticRuleDictionary.First();
                    var dictValRangeToStatistics = dictComplianceNominalRangeAndPhaseToStatistics.Value.First();
                    foreach (var ruleStatistic in dictValRangeToStatistics.Value)
                    {

                        ComplianceStatisticRuleSummary compStatisticRuleSummary;

                        var ruleType = ruleStatistic.RuleType;
                        switch (ruleType)
                        {
                            case StatisticRuleEnum.Priredor:
                                PriredorRule rulePriredor = ruleStatistic as PriredorRule;

                                Dictionary<MeasurementParameterBase, StatisticSummary> statisticExistResultParamsSummaryDictionary =
                                                new Dictionary<MeasurementParameterBase, StatisticSummary>();

                                KeyValuePair<TopologyEnum, List<MeasurementParameterBase>> pair = statisticRuleAndParams.TopologyToParamListMap.First();

                                foreach (MeasurementParameterBase measurementParameterBase in pair.Value)
                                {
                                    RuleLimit highRuleLimit = new RuleLimit(rulePriredor.HighLimit, float.NaN, statisticRuleAndParams.ComplianceLimitType, complianceParam.RuleLimitTypeForStatisticPresentation, complianceParam.RuleLimitTypeForStatisticChart);
                                    RuleLimit lowRuleLimit = new RuleLimit(rulePriredor.LowLimit, float.NaN, statisticRuleAndParams.ComplianceLimitType, complianceParam.RuleLimitTypeForStatisticPresentation, complianceParam.RuleLimitTypeForStatisticChart);
                                    // Besides NaN or zero measured fields, the placeholder keeps
                                    // the rule's AlfaFactor and limits so the report can show the
                                    // thresholds.
                                    PriredorSummary intervalSummary = new PriredorSummary(
                                                                                        ComplianceResultEnum.NoData,
                                                                                        0,
                                                                                        0,
                                                                                        float.NaN,
                                                                                        float.NaN,
                                                                                        ComplianceResultEnum.NoData,
                                                                                        float.NaN,
                                                                                        float.NaN,
                                                                                        0,
                                                                                        0,
                                                                                        0,
                                                                                        0,
                                                                                        0,
                                                                                        0,
                                                                                        lowRuleLimit,
                                                                                        highRuleLimit,
                                                                                        rulePriredor.AlfaFactor,
                                                                                        float.NaN);
                                    statisticExistResultParamsSummaryDictionary.Add(measurementParameterBase, intervalSummary);
                                }

                                compStatisticRuleSummary = new ComplianceStatisticRuleSummary(
                                                                ComplianceResultEnum.NoData,
                                                                0,
                                                                rulePriredor.TimePercent,
                                                                new TimeRange(preProdStartTimePQZDateTime, preProdEndTimePQZDateTime),
                                                                statisticExistResultParamsSummaryDictionary);

                                statisticRuleSummaryList.Add(compStatisticRuleSummary);
                                break;
                        }

                    }
                }

                if (statisticRuleSummaryList.Count > 0)
                {
                    Dictionary<SyncInterval, Tuple<long, long>> dictSyncIntervalToComplianceTimeRange = new Dictionary<SyncInterval, Tuple<long, long>>();
                    for (int i = 0; i < statisticRuleSummaryList.Count; i++)
                    {
                        var keyValuePair = statisticRuleSummaryList[i].ParamToStatisticRes.First();
                        
                        Tuple<long, long> lastTupleTimeRange;
                        if (dictSyncIntervalToComplianceTimeRange.TryGetValue(keyValuePair.Key.SyncInterval, out lastTupleTimeRange) == false)
                        {
                            // Every sync interval maps to the pre-production range. The production
                            // range is attached separately through SecondTimeRangeMap below.
                            dictSyncIntervalToComplianceTimeRange.Add(keyValuePair.Key.SyncInterval, new Tuple<long, long>(preProdStartTime, preProdEndTime));
                        }
                       
                    }

                    PowerQualityEngine.BuildChartSummary(TopologyEnum.CommonAll, complianceParam, statisticRuleSummaryList, preProdFeeder, preProdNetwork, source, out chartList);

                    compParamSummary = new ComplianceStatisticParamSummary(dictSyncIntervalToComplianceTimeRange,
                                                                           ComplianceResultEnum.NoData,
                                                                           0,
                                                                           complianceParam.ComplianceParamCode,
                                                                           complianceParam.ComplianceParamDisplayName,
                                                                           false,
                                                                           complianceParam.ObservationPeriod,
                                                                           chartList,
                                                                           statisticRuleSummaryList,
                                                                           isShowSummaryTable : false, showingResultCondition: ShowingResultSummaryConditionEnum.AlwaysShow);
                    
                    ((ComplianceStatisticParamSummary) compParamSummary).SecondTimeRangeMap = new Tuple<long, long>(prodStartTime, prodEndTime);
                }
                else
                {
                    // Parameters without Priredor rules fall back to a base NoData summary, even
                    // when they have other statistic or event rules.
                    compParamSummary = new ComplianceBaseParamSummary(ComplianceResultEnum.NoData, complianceParam.ComplianceParamCode, complianceParam.ComplianceParamDisplayName, false, complianceParam.ObservationPeriod, ShowingResultSummaryConditionEnum.AlwaysShow, ComplianceParameterEnum.NoData);
                }

                complianceParamsSummaryList.Add(compParamSummary);

            }

            // Unlike the single-component placeholder, both nominals are passed through as given
            // rather than NaN, each with its own network and feeder.
            return new ComplianceSummaryPriredor(complianceType, ComplianceResultEnum.ConfigNotExist, 0, null, complianceClass.EvaluationPeriod, complianceClass.ComplianceVersion, 
                                                                                    preProdStartTimePQZDateTime, preProdEndTimePQZDateTime, preProdNetworkNominal, preProdNetwork, preProdFeeder, source, TopologyEnum.CommonAll, 
                                                                                    prodStartTimePQZDateTime, prodEndTimePQZDateTime,  prodNetworkNominal, prodNetwork, prodFeeder, source, TopologyEnum.CommonAll,
                                                                                    complianceClass.SlidingWindow, false, null, complianceParamsSummaryList, null);
            
        }

        /// <summary>
        /// Lighter placeholder for missing slots in partial-summary lists. Parameter summaries
        /// carry DataExistenceAnalysisNotPass with empty rule lists and no charts or limits. All
        /// statistic summaries share one time-range map keyed by the EventLSXMin interval, and its
        /// only caller serializes just the chapter view.
        /// </summary>
        private ComplianceSummary BuildSummaryNoDataComplianceSummary(string complianceType, uint source, uint network,
                                                                   uint feeder, long startTime, long endTime,
                                                                   ComplianceData complianceClass)
        {
            PQZDateTime startTimePQZDateTime = new PQZDateTime(startTime);
            PQZDateTime endTimePQZDateTime = new PQZDateTime(endTime);

            Dictionary<SyncInterval, Tuple<long, long>> dictSyncIntervalToComplianceTimeRange =
                        new Dictionary<SyncInterval, Tuple<long, long>>()
                        {
                            {
                                new SyncInterval(IntervalSynchronized.EventLSXMin), new Tuple<long, long>(startTime, endTime)
                            }
                        };
            List<ComplianceBaseParamSummary> complianceParamSummaryList = new List<ComplianceBaseParamSummary>();

            foreach (var complianceParam in complianceClass.ComplianceParamList)
            {
                ComplianceBaseParamSummary compParamSummary = null;

                // The branch order mirrors BuildFullNoDataComplianceSummary: both rule kinds
                // first, then statistic only, then event only.
                if (complianceParam.ListOfStatisticRuleAndParams.Count > 0 && complianceParam.ListOfEventRuleAndEvent.Count > 0)
                {
                    compParamSummary = new ComplianceStatisticAndEventParamSummary(startTime, endTime, ComplianceResultEnum.DataExistenceAnalysisNotPass, 0, complianceParam.ComplianceParamCode,
                                                                                    complianceParam.ComplianceParamDisplayName,
                                                                                    new List<ComplianceStatisticRuleSummary>() { },
                                                                                    new List<EventBaseSummary>() { },
                                                                                    complianceParam.ObservationPeriod == PQZTimeSpan.MinValue ? false : true,
                                                                                    complianceParam.ObservationPeriod,
                                                                                    ShowingResultSummaryConditionEnum.AlwaysShow,
                                                                                    isSectionsExist: false);
                }
                else if (complianceParam.ListOfStatisticRuleAndParams.Count > 0)
                {
                    compParamSummary = new ComplianceStatisticParamSummary(dictSyncIntervalToComplianceTimeRange,
                                                                           ComplianceResultEnum.DataExistenceAnalysisNotPass,
                                                                           0,
                                                                           complianceParam.ComplianceParamCode,
                                                                           complianceParam.ComplianceParamDisplayName,
                                                                           false,
                                                                           PQZTimeSpan.MinValue,
                                                                           null,
                                                                           new List<ComplianceStatisticRuleSummary>(), false, ShowingResultSummaryConditionEnum.AlwaysShow);
                }
                else if (complianceParam.ListOfEventRuleAndEvent.Count > 0)
                {
                    compParamSummary = new ComplianceEventParamSummary(startTime, endTime, ComplianceResultEnum.DataExistenceAnalysisNotPass, complianceParam.ComplianceParamCode,
                                                    complianceParam.ComplianceParamDisplayName,
                                                    null,
                                                    new List<EventBaseSummary>(),
                                                    new List<EventSummary>(),
                                                    false,
                                                    PQZTimeSpan.MinValue,
                                                    null,
                                                    new List<EventsData>(),
                                                    false, false, ShowingResultSummaryConditionEnum.AlwaysShow);
                }

                complianceParamSummaryList.Add(compParamSummary);
            }
            return new ComplianceSummary(complianceType, ComplianceResultEnum.DataExistenceAnalysisNotPass, 0, null, complianceClass.EvaluationPeriod, complianceClass.ComplianceVersion,
                                                                            startTimePQZDateTime, endTimePQZDateTime, float.NaN, network, feeder, source, TopologyEnum.CommonAll,
                                                                            complianceClass.SlidingWindow, false, null, complianceParamSummaryList, null);
        }

        /// <summary>
        /// Advances an end time by one sliding window and keeps it at the same local clock time
        /// when the GMT offset changes. The offset is read at the current end. For example, if
        /// GMT+2 was recorded and GMT+3 is now read, a 1-day window advances 23 hours, and
        /// lastGMTOffset becomes GMT+3 so later steps are plain.
        /// </summary>
        private void GetNextComplianceEndTime(FENROBEXLocalComponent comp, ref TimeSpan lastGMTOffset, 
                                             PQZTimeSpan complianceSlidingWindow, ref PQZDateTime complianceEndTime)
        {
            // Check if the GMT offset has change. if yes, we need to increase complianceEndTime acordingly, if not, just plus as usual.
            bool isLocalTime;
            var curGMTOffset = comp.GetLocalGMTOffset(complianceEndTime.DateTime, out isLocalTime);
            if (lastGMTOffset.Equals(curGMTOffset))
            {
                complianceEndTime = complianceEndTime + complianceSlidingWindow;
            }
            else
            { // If should take a change of hour into account
                PQZTimeSpan GMTOffsetDaylightPlusSlidingWindow = PQZTimeSpan.Zero;
                    GMTOffsetDaylightPlusSlidingWindow = complianceSlidingWindow;
                    GMTOffsetDaylightPlusSlidingWindow += PQZTimeSpan.FromDateTimeTicks((lastGMTOffset - curGMTOffset).Ticks);
                
                // we will take the slinding window + the difference between the old time uyzone and the new one the we will change our count offset
                complianceEndTime = complianceEndTime + GMTOffsetDaylightPlusSlidingWindow;
                lastGMTOffset = curGMTOffset;
            }
        }

        /// <summary>
        /// Splits the exception message on '#', drops the first part, and raises a
        /// ComplianceCalculationTooLong event whose data list holds the remaining parts in order.
        /// For example, "text#A#B" gives A and B; a message without '#' gives an empty list.
        /// </summary>
        internal static void WriteEventAboutTooLongComplianceCalculationDueToBinaryInvestigation(FENROBEXLocalComponent comp, ErrorException errExc)
        {
            string[] messageParts = errExc.Message.Split('#');
            var configs = new ConfigurationParameterAndValueContainer();
            var eventDataList = new ListValuesContainer<string>();
            for (int i = 1; i < messageParts.Length; i++)
            {
                eventDataList.Add(messageParts[i]);
            }

            var complianceTypeValue = new FENROBEXValue<ListValuesContainer<string>>(eventDataList);
            configs.Add(StandardConfigurationEnum.PQZParserCompliance, complianceTypeValue);
            var evt = new SystemEvent(comp.CompGuid, EventClass.ComplianceCalculationTooLong, PQZDateTime.UtcNowTelroLor, configs, 60, string.Empty);
            FENROBEXEventManager.Instance.RaiseAndStoreEvent(evt);
        }

        /// <summary>
        /// Decides which evaluations are due now for each configured definition name at each
        /// current measurement point. It records the chosen end per point in
        /// comp.ComplianceToLastTimeComplianceTest so the same end is not returned again. Missing
        /// configuration, no points, or an exception while reading them give an empty list. Unknown
        /// names are skipped.
        /// </summary>
        private List<ComplianceAndMeasurePointAndTime> GetComponentComplianceMeasurePointAndTimeListForRealTime(FENROBEXLocalComponent comp)
        {
            int complianceDelayInMinutes;
            ListValuesContainer<string> complianceNameList;
            List<ComplianceMsrPointData> msrPointDataList;
            List<ComplianceAndMeasurePointAndTime> retList = new List<ComplianceAndMeasurePointAndTime>();
            try
            {
                StandardConfiguration complianceListConfig = new StandardConfiguration(StandardConfigurationEnum.CompliancesToCalculate, FENROBEXType.VSTRING);
                long lastConfigTime;
                var complianceNamesValue = comp.GetLastConfiguration(complianceListConfig, out lastConfigTime).ConfigurationValue as FENROBEXValue<ListValuesContainer<string>>;
                if (complianceNamesValue == null)
                {
                    return retList;
                }

                complianceNameList = complianceNamesValue.Value;
                if (complianceNameList == null || complianceNameList.Count == 0)
                {
                    return retList;
                }

                msrPointDataList = comp.GetMostUpdatedMeasurementPoints();
                if (msrPointDataList.Count == 0)
                {
                    return retList;
                }

                if (comp.TryGetLastConfiguration<int>(StandardConfigurationEnum.ComplianceCalcDelayInMinutes, out complianceDelayInMinutes) == false)
                {
                    // When ComplianceCalcDelayInMinutes is not configured the delay defaults to 10
                    // minutes.
                    complianceDelayInMinutes = (int)TimeSpan.FromMinutes(10).TotalMinutes;
                }
            }
            catch
            {
                return retList;
            }

            PQZTimeSpan delayTime = PQZTimeSpan.FromMinutes(complianceDelayInMinutes);
            // Last end times are loaded from the component's stored compliances once, then kept in
            // memory and updated below.
            if (comp.ComplianceToLastTimeComplianceTest == null)
            {
                comp.ComplianceToLastTimeComplianceTest = comp.GetAllLastCompliances();
            }

            ComplianceData complianceData = null;
            PQZDateTime utcNow = PQZDateTime.UtcNowTelroLor;
            bool isLocalTime;
            // One offset, read at the current time, serves every definition and point in this
            // pass.
            TimeSpan gmtOffset = comp.GetLocalGMTOffset(utcNow.DateTime, out isLocalTime);
            PQZTimeSpan gmtOffsetTimeSpan = PQZTimeSpan.FromDateTimeTicks(gmtOffset.Ticks);
            foreach (string complianceName in complianceNameList)
            {
                if (_complianceNameToComplianceObjMap.TryGetValue(complianceName, out complianceData))
                {
                    foreach (ComplianceMsrPointData msrPointData in msrPointDataList)
                    {
                        float networkNominal = (float)msrPointData.NetworkNominal;
                        TopologyEnum topology = msrPointData.ComplianceTopologyType;
                        ComplianceAndMeasurePoint complianceAndMsrPoint = new ComplianceAndMeasurePoint(msrPointData.SourceID, msrPointData.FeederID, msrPointData.NetworkID, complianceName);

                        PQZTimeSpan syncByTimeSinceMidnight = complianceData.SyncByTimeSinceMidnight;
                        // Shifts the local sync time to UTC with the current offset, as in the
                        // other alignment code.
                        syncByTimeSinceMidnight -= gmtOffsetTimeSpan;
                        PQZTimeSpan slidingWindow = complianceData.SlidingWindow;
                        // Set to one sliding window, so an end is accepted only while the current
                        // time is within one window after it.
                        PQZTimeSpan endTimeSinceDelayForCalcCompliance = slidingWindow;
                        PQZDateTime lastComplianceEndTime;
                        PQZDateTime complianceEndTime;
                        // A point with a known last end is due once now reaches that end plus one
                        // window plus the delay. For example, with a last end of Mon 00:00, a
                        // 1-day window and a 10-minute delay, it is due from Tue 00:10.
                        if (comp.ComplianceToLastTimeComplianceTest.TryGetValue(complianceAndMsrPoint, out lastComplianceEndTime))
                        {
                            PQZTimeSpan minTimeUntilNextCalc = slidingWindow + delayTime;
                            if (lastComplianceEndTime + minTimeUntilNextCalc <= utcNow)
                            {
                                PQZDateTime nextWindowEndTime = lastComplianceEndTime + slidingWindow + endTimeSinceDelayForCalcCompliance;
                                PQZDateTime nextCalcLimitTime = lastComplianceEndTime + new PQZTimeSpan(2 * slidingWindow.TicksTelroLor) + delayTime;
                                // Inside the normal catch-up span, up to two windows after the
                                // last end, the next end is the last end plus one window when the
                                // offset is unchanged. For example, between Tue 00:10 and Wed
                                // 00:00 the next end is Tue 00:00. Later than that, the end is
                                // searched afresh below.
                                if (utcNow <= nextWindowEndTime && utcNow < nextCalcLimitTime)
                                {
                                    PQZDateTime nextComplianceEndTime = PQZDateTime.MinValue;
                                    // When comp.LastGMTOffsetOnRealTime equals the current offset
                                    // the grid is stepped. Otherwise the end is searched afresh so
                                    // it lands on the new local sync time.
                                    if (comp.LastGMTOffsetOnRealTime.Equals(gmtOffset))
                                    {
                                        nextComplianceEndTime = lastComplianceEndTime + slidingWindow;
                                    }
                                    else
                                    {
                                        nextComplianceEndTime = SearchRightComplianceEndTime(utcNow, syncByTimeSinceMidnight, slidingWindow, delayTime, endTimeSinceDelayForCalcCompliance, gmtOffset, complianceData.SyncToFirstDayOfTheWeek);
                                    }

                                    // MinValue from the search means no end qualified, so nothing
                                    // is queued and the recorded end stays.
                                    if (nextComplianceEndTime != PQZDateTime.MinValue)
                                    {
                                        retList.Add(new ComplianceAndMeasurePointAndTime(complianceData, complianceAndMsrPoint, topology, networkNominal, nextComplianceEndTime));
                                        comp.ComplianceToLastTimeComplianceTest[complianceAndMsrPoint] = nextComplianceEndTime;
                                    }
                                }
                                else
                                {
                                    complianceEndTime = SearchRightComplianceEndTime(utcNow, syncByTimeSinceMidnight, slidingWindow, delayTime, endTimeSinceDelayForCalcCompliance, gmtOffset, complianceData.SyncToFirstDayOfTheWeek);
                                    if (complianceEndTime != PQZDateTime.MinValue)
                                    {
                                        retList.Add(new ComplianceAndMeasurePointAndTime(complianceData, complianceAndMsrPoint, topology, networkNominal, complianceEndTime));
                                        comp.ComplianceToLastTimeComplianceTest[complianceAndMsrPoint] = complianceEndTime;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A point seen for the first time is searched from scratch and, when
                            // an end qualifies, added to the in-memory record.
                            complianceEndTime = SearchRightComplianceEndTime(utcNow, syncByTimeSinceMidnight, slidingWindow, delayTime, endTimeSinceDelayForCalcCompliance, gmtOffset, complianceData.SyncToFirstDayOfTheWeek);
                            if (complianceEndTime != PQZDateTime.MinValue)
                            {
                                retList.Add(new ComplianceAndMeasurePointAndTime(complianceData, complianceAndMsrPoint, topology, networkNominal, complianceEndTime));
                                comp.ComplianceToLastTimeComplianceTest.Add(complianceAndMsrPoint, complianceEndTime);
                            }
                        }
                    }
                }
            }

            // Recorded for the next pass's offset comparison.
            comp.LastGMTOffsetOnRealTime = PQZTimeSpan.FromDateTimeTicks(gmtOffset.Ticks);
            return retList;
        }

        /// <summary>
        /// Historical path. For the given ranges it finds every evaluation end of the selected
        /// definitions and runs CalculateAndStoreCompliance synchronously for every feeder mapped
        /// at that end, with source 1. Evaluations are stored as they are calculated rather than
        /// collected in the returned list. Nothing is done for empty ranges, or for a recalc when a
        /// refetch exists.
        /// </summary>
        public List<ComplianceAndMeasurePointAndTime> GetComponentComplianceMeasurePointAndTimeListForFiles(FENROBEXLocalComponent comp, ConfigSelectedForRecalc<string> configSelectedForRecalc,
                                                                                                            CalcHistoricalSourceTypeEnum calcType, bool isHistoricalFetchDataExist,
                                                                                                            HashSet<uint> chSet, TimeRangeContainer timeRangeContainer, bool isRefetchExists)
        {
            List<ComplianceAndMeasurePointAndTime> retList = new List<ComplianceAndMeasurePointAndTime>();
            if (timeRangeContainer == null || timeRangeContainer.StartTimeList.Count == 0)
            {
                return retList;
            }

            List<string> complianceNameList = null;
            if (calcType == CalcHistoricalSourceTypeEnum.Recalc && isRefetchExists)
            {
                return retList;
            }

            List<ComplianceMsrPointData> msrPointDataList;
            List<ComplianceData> complianceToCalcList;
            TimeRangeContainer sequenceTimeRangeContainer;
            try
            {
                // An explicit recalc selection is used unless it contains the calculate-all
                // marker. In that case, or outside recalc mode, the component's
                // CompliancesToCalculate configuration supplies the names.
                if (configSelectedForRecalc.IsReclacMode && configSelectedForRecalc.SelectedConfigList != null &&
                    configSelectedForRecalc.SelectedConfigList.Contains(CALC_ALL_SELECTED_COMPLIANCE) == false)
                {
                    complianceNameList = configSelectedForRecalc.SelectedConfigList;
                }
                else
                {
                    StandardConfiguration complianceListConfig = new StandardConfiguration(StandardConfigurationEnum.CompliancesToCalculate, FENROBEXType.VSTRING);
                    long lastConfigTime;
                    var complianceNamesValue = comp.GetLastConfiguration(complianceListConfig, out lastConfigTime).ConfigurationValue as FENROBEXValue<ListValuesContainer<string>>;
                    if (complianceNamesValue == null)
                    {
                        return retList;
                    }

                    ListValuesContainer<string> complianceNames = complianceNamesValue.Value;
                    if (complianceNames == null || complianceNames.Count == 0)
                    {
                        return retList;
                    }

                    complianceNameList = complianceNames.ToList();
                }

                msrPointDataList = comp.GetMostUpdatedMeasurementPoints();
            }
            catch
            {
                return retList;
            }

            FindComplianceDataToCalc(complianceNameList, out complianceToCalcList);
            // Adjacent ranges are merged into bulks before the per-range checks, so each check
            // below sees one merged range at a time.
            sequenceTimeRangeContainer = FENROBEXHistoryCalcManager.Instance.SeperateToSequenceTimeRangeBulks(timeRangeContainer, 30);
            for (int rangeIndex = 0; rangeIndex < sequenceTimeRangeContainer.StartTimeList.Count; rangeIndex++)
            {
                long startTimeTicks = sequenceTimeRangeContainer.StartTimeList[rangeIndex];
                long endTimeTicks = sequenceTimeRangeContainer.EndTimeList[rangeIndex];
                TimeRangeWithStatus timeRangeWithStatus = new TimeRangeWithStatus(startTimeTicks, endTimeTicks, 0);
                List<TimeRangeWithStatus> timeRangeWithStatusList = new List<TimeRangeWithStatus>() { timeRangeWithStatus };
                if (isHistoricalFetchDataExist)
                {
                    // For the default calculation type, a range already marked by the
                    // group-records test is skipped. The rest is narrowed to the periods that hold
                    // data for the listed parameters.
                    if (calcType == default(CalcHistoricalSourceTypeEnum))
                    {
                        if (comp.IsRecordsExistsInGroupAtTimeRange(startTimeTicks, endTimeTicks, 250))
                        {
                            continue;
                        }

                        if (chSet == null || chSet.Count == 0)
                        {
                            chSet = new HashSet<uint>();
                            HashSet<uint> voltageCurrentChannels = comp.GetVoltageCurrentChannelsForStage1(sequenceTimeRangeContainer.StartTimeList[0], sequenceTimeRangeContainer.EndTimeList.Last());
                            if (voltageCurrentChannels != null && 0 < voltageCurrentChannels.Count)
                            {
                                short channelCounter = 1;
                                short maxChannels = 3;
                                foreach (uint channel in voltageCurrentChannels)
                                {
                                    chSet.Add(channel);
                                    if (channelCounter < maxChannels)
                                    {
                                        break;
                                    }

                                    channelCounter++;
                                }
                            }
                        }

                        List<string> prmsToCheck = FENROBEXHistoryCalcManager.Instance.PreparePrmsToCheckDataExistance(chSet, "STD_THD_IS10MIN_B10MIN_QSAMPLE_CH_", new byte[] { 1, 5, 12 });
                        List<Tuple<long, long>> timeWithDataList = null;
                        // When the filter succeeds, the range is replaced by its overlap with the
                        // periods that have data, merged the same way. An empty result skips the
                        // range, and when the filter returns false the original range is kept.
                        if (FENROBEXHistoryCalcManager.Instance.FilterToTimeWithData(comp, startTimeTicks, endTimeTicks, prmsToCheck, out timeWithDataList))
                        {
                            if (timeWithDataList == null || timeWithDataList.Count <= 0)
                            {
                                continue;
                            }

                            TimeRangeContainer overlapTimeRangeContainer = new TimeRangeContainer();
                            TimeRangeContainer curTimeRangeContainer = new TimeRangeContainer(new List<long>() { startTimeTicks }, new List<long>() { endTimeTicks });
                            FENROBEXEventDetectionManager.GetOverlapTimeRange(timeWithDataList, overlapTimeRangeContainer, curTimeRangeContainer);
                            timeRangeWithStatusList.Clear();
                            overlapTimeRangeContainer = FENROBEXHistoryCalcManager.Instance.SeperateToSequenceTimeRangeBulks(overlapTimeRangeContainer, 30);
                            for (int overlapIndex = 0; overlapIndex < overlapTimeRangeContainer.StartTimeList.Count; overlapIndex++)
                            {
                                timeRangeWithStatusList.Add(new TimeRangeWithStatus(overlapTimeRangeContainer.StartTimeList[overlapIndex], overlapTimeRangeContainer.EndTimeList[overlapIndex], 0));
                            }
                        }
                    }
                    else if (calcType == CalcHistoricalSourceTypeEnum.Fetch)
                    {
                        // A fetch range shorter than 10 minutes is skipped when it ends within the
                        // last 10 minutes and the previous calculation was under 10 minutes ago.
                        // For example, a 3-minute range ending 2 minutes ago, 5 minutes after the
                        // last calculation, is skipped. Any other fetch range resets
                        // LastTimeCalcCompliance to now.
                        PQZTimeSpan timeRangeDuration = new PQZTimeSpan(endTimeTicks - startTimeTicks);
                        PQZTimeSpan minFetchDuration = PQZTimeSpan.FromMinutes(10);
                        if (timeRangeDuration < minFetchDuration)
                        {
                            if ((PQZDateTime.UtcNowTelroLor - minFetchDuration).TicksTelroLor < endTimeTicks &&
                                PQZDateTime.UtcNowTelroLor - comp.LastTimeCalcCompliance < minFetchDuration)
                            {
                                continue;
                            }
                        }

                        comp.LastTimeCalcCompliance = PQZDateTime.UtcNowTelroLor;
                    }
                }

                for (int statusIndex = 0; statusIndex < timeRangeWithStatusList.Count; statusIndex++)
                {
                    startTimeTicks = timeRangeWithStatusList[statusIndex].StartTime;
                    endTimeTicks = timeRangeWithStatusList[statusIndex].EndTime;
                    // In recalc mode the stored compliances of these names in the range are
                    // removed first, so the new results take their place.
                    if (configSelectedForRecalc.IsReclacMode)
                    {
                        comp.RemoveComplianceInTimeRange(startTimeTicks, endTimeTicks, complianceNameList, true);
                    }

                    // The range is cut into one-hour chunks, and end times are searched across the
                    // chunk list.
                    TimeRangeContainer splittedTimeRangeContainer = BuildSplittedTimeRangeContainer(startTimeTicks, endTimeTicks, PQZTimeSpan.FromHours(1));
                    List<ComplianceRunningData> complianceRunningDataList = null;
                    List<ComplianceMsrPointData> curMsrPointDataList = new List<ComplianceMsrPointData>();
                    int numOfComplianceEndTimes = 0;
                    foreach (ComplianceMsrPointData msrPointData in msrPointDataList)
                    {
                        curMsrPointDataList.Add(msrPointData);
                    }

                    FindEndTimeOfAllComplianceInTimeRange(comp, splittedTimeRangeContainer, complianceToCalcList, out complianceRunningDataList);
                    foreach (ComplianceRunningData complianceRunningData in complianceRunningDataList)
                    {
                        numOfComplianceEndTimes += complianceRunningData.ComplianceEndTimeList.Count;
                    }

                    Dictionary<TimeRangeInTicks, float> timeRangeToDataAvailability = new Dictionary<TimeRangeInTicks, float>();
                    // The planned count multiplies definitions by points by the total number of
                    // end times. For example, 2 definitions, 3 points and 48 end times in all give
                    // 288.
                    int numOfCalculations = complianceRunningDataList.Count * curMsrPointDataList.Count * numOfComplianceEndTimes;
                    comp.HistoryPerformance.NumOFCalculationForCompliance = numOfCalculations;
                    Stopwatch stopwatch = new Stopwatch();
                    for (int runningIndex = 0; runningIndex < complianceRunningDataList.Count; runningIndex++)
                    {
                        ComplianceRunningData complianceRunningData = complianceRunningDataList[runningIndex];
                        for (int endTimeIndex = 0; endTimeIndex < complianceRunningData.ComplianceEndTimeList.Count; endTimeIndex++)
                        {
                            float dataAvailability;
                            long complianceEndTimeInTicks = complianceRunningData.ComplianceEndTimeList[endTimeIndex].TicksTelroLor;
                            // Availability is measured only when the definition does not store
                            // results below its minimum and recalc mode is off; otherwise it is
                            // taken as 100. Because the test is strictly greater, a minimum of
                            // exactly 100 still blocks the calculation.
                            if (complianceRunningData.ComplianceClass.IsStoreComplianceIfBelowMinDataAvailability == false && configSelectedForRecalc.IsReclacMode == false)
                            {
                                dataAvailability = GetSummaryPercentageForCompliance(comp, complianceRunningDataList, timeRangeToDataAvailability, complianceRunningData, endTimeIndex, complianceEndTimeInTicks);
                            }
                            else
                            {
                                dataAvailability = 100;
                            }

                            if (dataAvailability > complianceRunningData.ComplianceClass.MinDataAvailability)
                            {
                                Dictionary<uint, uint> feederIDToNetworkIDMap;
                                long complianceEndTimeMinusSecondInTicks = (complianceRunningData.ComplianceEndTimeList[endTimeIndex] - PQZTimeSpan.FromSeconds(1)).TicksTelroLor;
                                // Feeders and networks come from the mapping in the second before
                                // the end, and every mapped feeder is calculated.
                                comp.GetElectricalMappingFeederToNetwork(complianceEndTimeMinusSecondInTicks, complianceEndTimeInTicks, out feederIDToNetworkIDMap);
                                foreach (KeyValuePair<uint, uint> feederToNetwork in feederIDToNetworkIDMap)
                                {
                                    uint feederID = feederToNetwork.Key;
                                    uint networkID = feederToNetwork.Value;
                                    double networkNominal;
                                    TopologyEnum topology;
                                    comp.TryGetNetworkNominalAndTopologyForNetworkInTimeStamp(networkID, feederID, complianceEndTimeMinusSecondInTicks, complianceRunningData.ComplianceEndTimeList[endTimeIndex].TicksTelroLor, out networkNominal, out topology, true);
                                    // Checked before each calculation, so disabling historical
                                    // processing aborts the whole run with an ErrorException.
                                    if (comp.IsComponentHistoricalProcessEnable == false)
                                    {
                                        throw new ErrorException(PQZStatus.HistoricalProcessDisabled, "");
                                    }

                                    // Times each calculation on its own; the stopwatch is reset
                                    // after every sample is recorded.
                                    stopwatch.Start();
                                    CalculateAndStoreCompliance(comp, complianceRunningData.ComplianceClass, (float)networkNominal, networkID, feederID, 1, topology, complianceRunningData.ComplianceEndTimeList[endTimeIndex]);
                                    stopwatch.Stop();
                                    double elapsedSeconds = stopwatch.Elapsed.TotalSeconds;
                                    comp.HistoryPerformance.AddRecalculatePerformanceRatioDataCompliance(elapsedSeconds);
                                    stopwatch.Reset();
                                }
                            }
                        }
                    }
                }
            }

            return retList;
        }

        /// <summary>
        /// Returns the data availability over the evaluation period ending at end time i. With more
        /// than one definition, values are cached per start and end range, so definitions sharing
        /// an evaluation period and end time query once. For example, two definitions with 7-day
        /// periods ending Mon 00:00 issue one query.
        /// </summary>
        private static float GetSummaryPercentageForCompliance(FENROBEXLocalComponent comp, List<ComplianceRunningData> complianceRunningDataList, Dictionary<TimeRangeInTicks, float> timeRangeToDataAvailability,
                                                               ComplianceRunningData complianceRunningData, int i, long complianceEndTimeInTicks)
        {
            float dataAvailability;
            long complianceStartTimeInTicks = (complianceRunningData.ComplianceEndTimeList[i] - complianceRunningData.ComplianceClass.EvaluationPeriod).TicksTelroLor;
            if (complianceRunningDataList.Count > 1)
            {
                TimeRangeInTicks timeRange = new TimeRangeInTicks(complianceStartTimeInTicks, complianceEndTimeInTicks);
                float existingDataAvailability;
                if (timeRangeToDataAvailability.TryGetValue(timeRange, out existingDataAvailability) == false)
                {
                    dataAvailability = comp.GetHistoricalDataPercentageInTimeRange(complianceStartTimeInTicks, complianceEndTimeInTicks);
                    timeRangeToDataAvailability.Add(timeRange, dataAvailability);
                }
                else
                {
                    dataAvailability = existingDataAvailability;
                }
            }
            else
            {
                dataAvailability = comp.GetHistoricalDataPercentageInTimeRange(complianceStartTimeInTicks, complianceEndTimeInTicks);
            }

            return dataAvailability;
        }

        /// <summary>
        /// Wraps the single range in a container and hands it to the history manager to cut into
        /// pieces of chunkDuration.
        /// </summary>
        private static TimeRangeContainer BuildSplittedTimeRangeContainer(long startTimeTicks, long endTimeTicks, PQZTimeSpan chunkDuration)
        {
            TimeRangeContainer timeRangeContainer = new TimeRangeContainer();
            timeRangeContainer.StartTimeList.Add(startTimeTicks);
            timeRangeContainer.EndTimeList.Add(endTimeTicks);
            return FENROBEXHistoryCalcManager.Instance.SplitLargeTimeRange(timeRangeContainer, chunkDuration);
        }

        /// <summary>
        /// Maps names to loaded definitions in order. Unknown names are skipped without notice, and
        /// repeated names yield repeated entries.
        /// </summary>
        private void FindComplianceDataToCalc(List<string> complianceStringContainer, out List<ComplianceData> complianceToCalcList)
        {
            complianceToCalcList = new List<ComplianceData>();
            ComplianceData complianceData;
            foreach (string complianceName in complianceStringContainer)
            {
                if (_complianceNameToComplianceObjMap.TryGetValue(complianceName, out complianceData))
                {
                    complianceToCalcList.Add(complianceData);
                }
            }
        }

        /// <summary>
        /// For each definition, builds the ordered end times that cover the given ranges. The first
        /// end is aligned to the local sync time at the first range, then ends step one window
        /// until each range's end is passed. Gaps between ranges and daylight-saving changes
        /// realign the grid, and AddTailComplianceEndTime adds the ends whose evaluation period
        /// still reaches back into the previous range.
        /// </summary>
        private void FindEndTimeOfAllComplianceInTimeRange(FENROBEXLocalComponent comp, TimeRangeContainer timeRangeContainer, List<ComplianceData> complianceToCalcList, out List<ComplianceRunningData> complianceRunningDataList)
        {
            complianceRunningDataList = new List<ComplianceRunningData>();
            foreach (ComplianceData complianceData in complianceToCalcList)
            {
                PQZTimeSpan lastGMTOffsetOnData = PQZTimeSpan.Zero;
                List<PQZDateTime> complianceEndTimeList = new List<PQZDateTime>();
                ComplianceRunningData complianceRunningData = new ComplianceRunningData(complianceData);
                complianceRunningData.ComplianceEndTimeList = complianceEndTimeList;
                complianceRunningDataList.Add(complianceRunningData);
                PQZTimeSpan syncByTimeSinceMidnight = complianceData.SyncByTimeSinceMidnight;
                PQZTimeSpan slidingWindow = complianceData.SlidingWindow;
                PQZTimeSpan evaluationPeriod = complianceData.EvaluationPeriod;
                PQZDateTime curComplianceEndTime = PQZDateTime.MaxValue;
                int numOfTimeRanges = timeRangeContainer.StartTimeList.Count;
                TimeRangeContainer shiftedTimeRangeContainer;
                if (0 < timeRangeContainer.StartTimeList.Count)
                {
                    long firstStartTime = timeRangeContainer.StartTimeList.First();
                    // The earliest usable start is MinValue plus one evaluation period and one
                    // window. An earlier first range is moved forward to it with its length kept,
                    // and later ranges starting at or before the last shifted start move by the
                    // same amount.
                    PQZDateTime minPossibleStartTime = PQZDateTime.MinValue + evaluationPeriod + slidingWindow;
                    if (new PQZDateTime(firstStartTime) < minPossibleStartTime)
                    {
                        long shiftedStartTime = minPossibleStartTime.TicksTelroLor;
                        long shiftTicks = shiftedStartTime - firstStartTime;
                        long shiftedEndTime = shiftedStartTime + (timeRangeContainer.EndTimeList.First() - timeRangeContainer.StartTimeList.First());
                        shiftedTimeRangeContainer = new TimeRangeContainer();
                        shiftedTimeRangeContainer.AddTimeRange(shiftedStartTime, shiftedEndTime);
                        long lastShiftedStartTime = shiftedStartTime;
                        for (int rangeIndex = 1; rangeIndex < timeRangeContainer.StartTimeList.Count; rangeIndex++)
                        {
                            if (timeRangeContainer.StartTimeList[rangeIndex] <= lastShiftedStartTime)
                            {
                                lastShiftedStartTime = timeRangeContainer.StartTimeList[rangeIndex] + shiftTicks;
                                long lastShiftedEndTime = lastShiftedStartTime + (timeRangeContainer.EndTimeList[rangeIndex] - timeRangeContainer.StartTimeList[rangeIndex]);
                                shiftedTimeRangeContainer.AddTimeRange(lastShiftedStartTime, lastShiftedEndTime);
                            }
                            else
                            {
                                shiftedTimeRangeContainer.AddTimeRange(timeRangeContainer.StartTimeList[rangeIndex], timeRangeContainer.EndTimeList[rangeIndex]);
                            }
                        }
                    }
                    else
                    {
                        shiftedTimeRangeContainer = timeRangeContainer;
                    }
                }
                else
                {
                    shiftedTimeRangeContainer = timeRangeContainer;
                }

                for (int timeIndex = 0; timeIndex < numOfTimeRanges; timeIndex++)
                {
                    PQZDateTime rangeStartTime = new PQZDateTime(shiftedTimeRangeContainer.StartTimeList[timeIndex]);
                    PQZDateTime rangeEndTime = new PQZDateTime(shiftedTimeRangeContainer.EndTimeList[timeIndex]);
                    bool isLocalTime;
                    // For the first range, the search returns the last aligned point at or before
                    // the range start. Adding one window gives the first end after it: for
                    // example, 00:00 sync at GMT+2 with a start of 10 Mar 08:00 UTC gives 10 Mar
                    // 22:00.
                    if (complianceEndTimeList.Count == 0)
                    {
                        TimeSpan firstGMTOffset = comp.GetLocalGMTOffset(rangeEndTime.DateTime, out isLocalTime);
                        PQZTimeSpan firstGMTOffsetTimeSpan = PQZTimeSpan.FromDateTimeTicks(firstGMTOffset.Ticks);
                        lastGMTOffsetOnData = PQZTimeSpan.FromDateTimeTicks(firstGMTOffset.Ticks);
                        PQZTimeSpan localSyncTime = syncByTimeSinceMidnight - firstGMTOffsetTimeSpan;
                        curComplianceEndTime = SearchRightComplianceEndTime(rangeStartTime, localSyncTime, slidingWindow, PQZTimeSpan.Zero, PQZTimeSpan.MaxValue, firstGMTOffset, complianceData.SyncToFirstDayOfTheWeek) + slidingWindow;
                        complianceEndTimeList.Add(curComplianceEndTime);
                    }

                    // A range that ends before the current end is already covered by it and adds
                    // nothing.
                    if (curComplianceEndTime < rangeEndTime)
                    {
                        TimeSpan curGMTOffset = comp.GetLocalGMTOffset(rangeEndTime.DateTime, out isLocalTime);
                        // An offset change realigns the grid at this range's start with the new
                        // offset. The ends between the old grid and the new first end that still
                        // cover the previous range are added first, which keeps the list in order.
                        if (lastGMTOffsetOnData.TimeSpanDateTimeFormat.Equals(curGMTOffset) == false)
                        {
                            PQZTimeSpan prevGMTOffsetOnData = lastGMTOffsetOnData;
                            PQZDateTime prevComplianceEndTime = new PQZDateTime(curComplianceEndTime.DateTime);
                            lastGMTOffsetOnData = PQZTimeSpan.FromDateTimeTicks(curGMTOffset.Ticks);
                            PQZTimeSpan localSyncTime = syncByTimeSinceMidnight - lastGMTOffsetOnData;
                            curComplianceEndTime = SearchRightComplianceEndTime(rangeStartTime, localSyncTime, slidingWindow, PQZTimeSpan.Zero, PQZTimeSpan.MaxValue, curGMTOffset, complianceData.SyncToFirstDayOfTheWeek) + slidingWindow;
                            AddTailComplianceEndTime(comp, shiftedTimeRangeContainer, timeIndex, prevGMTOffsetOnData, complianceEndTimeList, slidingWindow, evaluationPeriod, prevComplianceEndTime, curComplianceEndTime);
                            complianceEndTimeList.Add(curComplianceEndTime);
                        }

                        // Handles a gap between ranges. If one more window reaches into this range
                        // the grid steps once; otherwise it is realigned at the range start after
                        // the tail of the previous range is added.
                        if (curComplianceEndTime < rangeStartTime)
                        {
                            if (curComplianceEndTime + slidingWindow > rangeStartTime)
                            {
                                curComplianceEndTime += slidingWindow;
                                complianceEndTimeList.Add(curComplianceEndTime);
                            }
                            else
                            {
                                PQZTimeSpan localSyncTime = syncByTimeSinceMidnight - PQZTimeSpan.FromDateTimeTicks(curGMTOffset.Ticks);
                                PQZDateTime rightComplianceEndTime = SearchRightComplianceEndTime(rangeStartTime, localSyncTime, slidingWindow, PQZTimeSpan.Zero, PQZTimeSpan.MaxValue, curGMTOffset, complianceData.SyncToFirstDayOfTheWeek);
                                PQZDateTime prevComplianceEndTime = new PQZDateTime(curComplianceEndTime.DateTime);
                                curComplianceEndTime = rightComplianceEndTime + slidingWindow;
                                AddTailComplianceEndTime(comp, shiftedTimeRangeContainer, timeIndex, lastGMTOffsetOnData, complianceEndTimeList, slidingWindow, evaluationPeriod, prevComplianceEndTime, curComplianceEndTime);
                                complianceEndTimeList.Add(curComplianceEndTime);
                            }
                        }

                        // The last end added here is at or after the range end, so data up to the
                        // range end is inside an evaluation.
                        while (curComplianceEndTime < rangeEndTime)
                        {
                            curComplianceEndTime += slidingWindow;
                            complianceEndTimeList.Add(curComplianceEndTime);
                        }
                    }
                }

                // Passing the container's count makes AddTailComplianceEndTime measure against the
                // last range's end, with no upper limit on the tail.
                if (0 < complianceEndTimeList.Count)
                {
                    PQZDateTime lastEndTime = complianceEndTimeList[complianceEndTimeList.Count - 1];
                    PQZDateTime tailStartEndTime = new PQZDateTime(lastEndTime.DateTime);
                    AddTailComplianceEndTime(comp, shiftedTimeRangeContainer, shiftedTimeRangeContainer.EndTimeList.Count, lastGMTOffsetOnData, complianceEndTimeList, slidingWindow, evaluationPeriod, tailStartEndTime, PQZDateTime.MaxValue);
                }
            }
        }

        /// <summary>
        /// Starting one window after curComplianceEndTime, adds ends whose evaluation period begins
        /// before the end of range timeIndex−1, stopping before lastComplianceEndTime. For example,
        /// with a previous range ending Wed 12:00, a 7-day evaluation and a 1-day window, starting
        /// from Wed 00:00 it adds Thu 00:00 through the next Wed 00:00.
        /// </summary>
        private void AddTailComplianceEndTime(FENROBEXLocalComponent comp, TimeRangeContainer timeRangeContainer, int timeIndex, PQZTimeSpan lastGMTOffsetOnData,
                                              List<PQZDateTime> complianceEndTimeList, PQZTimeSpan slidingWindow, PQZTimeSpan complianceEvaluationPeriod,
                                              PQZDateTime curComplianceEndTime, PQZDateTime lastComplianceEndTime)
        {
            // The offset is converted to a TimeSpan so GetNextComplianceEndTime can keep
            // correcting it while the tail is walked.
            TimeSpan lastGMTOffset = lastGMTOffsetOnData.TimeSpanDateTimeFormat;
            GetNextComplianceEndTime(comp, ref lastGMTOffset, slidingWindow, ref curComplianceEndTime);
            PQZDateTime prevTimeRangeEndTime = new PQZDateTime(timeRangeContainer.EndTimeList[timeIndex - 1]);
            while (curComplianceEndTime - complianceEvaluationPeriod < prevTimeRangeEndTime && curComplianceEndTime < lastComplianceEndTime)
            {
                complianceEndTimeList.Add(curComplianceEndTime);
                GetNextComplianceEndTime(comp, ref lastGMTOffset, slidingWindow, ref curComplianceEndTime);
            }
        }

        /// <summary>
        /// Returns the latest aligned end g with curDateTime − delay − window &lt; g and g + delay
        /// ≤ curDateTime. Unless endTimeSinceDelayForCalcCompliance is MaxValue, it also requires
        /// curDateTime ≤ g + that span, and it returns MinValue when no end qualifies. For example,
        /// with a 1-day window at 00:00 and a 10-minute delay, Tue 00:15 returns Tue 00:00, while
        /// Tue 00:05 returns MinValue.
        /// </summary>
        private PQZDateTime SearchRightComplianceEndTime(PQZDateTime curDateTime, PQZTimeSpan syncByTimeSinceMidnight, PQZTimeSpan slidingWindow, PQZTimeSpan delayTime,
                                                         PQZTimeSpan endTimeSinceDelayForCalcCompliance, TimeSpan GMTOffset, bool SyncToFirstDayOfTheWeek)
        {
            PQZDateTime retComplianceEndTime = PQZDateTime.MinValue;
            // The earliest end still accepted lies just after this instant, so the window that
            // ends at it is already past.
            PQZDateTime lastPossibleStartTime = curDateTime - delayTime - slidingWindow;
            PQZDateTime complianceEndTime;
            if (syncByTimeSinceMidnight >= PQZTimeSpan.Zero)
            {
                complianceEndTime = new PQZDateTime(lastPossibleStartTime.Year, lastPossibleStartTime.Month, lastPossibleStartTime.Day, syncByTimeSinceMidnight.Hours, syncByTimeSinceMidnight.Minutes, syncByTimeSinceMidnight.Seconds);
            }
            else
            {
                syncByTimeSinceMidnight = syncByTimeSinceMidnight.Add(PQZTimeSpan.FromHours(24));
                PQZDateTime oneDayBefore = lastPossibleStartTime.AddDays(-1);
                complianceEndTime = new PQZDateTime(oneDayBefore.Year, oneDayBefore.Month, oneDayBefore.Day, syncByTimeSinceMidnight.Hours, syncByTimeSinceMidnight.Minutes, syncByTimeSinceMidnight.Seconds);
            }

            ChangeComplianceStartForBiggerThanDaySlidingWindow(SyncToFirstDayOfTheWeek, lastPossibleStartTime, slidingWindow, GMTOffset, syncByTimeSinceMidnight, ref complianceEndTime);

            // Both branches land on the first grid point at or after lastPossibleStartTime. For
            // example, an anchor of 10:00, a 6-hour window and 03:00 give 04:00, found by stepping
            // back to 22:00 of the previous day and then forward once.
            if (complianceEndTime < lastPossibleStartTime)
            {
                while (complianceEndTime < lastPossibleStartTime)
                {
                    complianceEndTime += slidingWindow;
                }
            }
            else if (complianceEndTime > lastPossibleStartTime)
            {
                while (complianceEndTime >= lastPossibleStartTime)
                {
                    complianceEndTime -= slidingWindow;
                }

                complianceEndTime += slidingWindow;
            }

            // Walks forward while the delay has passed, keeping the last qualifying end, so the
            // newest eligible end wins.
            while (complianceEndTime + delayTime <= curDateTime)
            {
                if (endTimeSinceDelayForCalcCompliance != PQZTimeSpan.MaxValue)
                {
                    if (lastPossibleStartTime < complianceEndTime && curDateTime <= complianceEndTime + endTimeSinceDelayForCalcCompliance)
                    {
                        retComplianceEndTime = complianceEndTime;
                    }
                }
                else if (lastPossibleStartTime < complianceEndTime)
                {
                    retComplianceEndTime = complianceEndTime;
                }

                complianceEndTime += slidingWindow;
            }

            return retComplianceEndTime;
        }

        #endregion // Private Functions

    }
}
