/*
 * Turns compliance summaries into PDF power-quality reports and files them where the task
 * configuration says. BuildReport handles one component. It first turns the selected statistic
 * parameters into failed-measurement and chart maps, then fetches chart and waveform data, builds
 * the report, exports it to PDF and moves the file. BuildPQSummaryReportForMultipleComponents
 * follows the same export and move steps, but for a map of component-feeder pairs. It builds no
 * chart responses and names the file after the first pair, or a translated "Summary" label when
 * there are several. Both methods check the shared _stopTask flag between phases, report progress,
 * and append the final path to the caller's outputFiles map.
 * GetMainComplianceForLongEvaluationPeriod sends a GetCompliance XML request over a whole batch
 * range and replaces the main summary with the parsed answer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FENROBEX.PQZxml;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.RecordsContainer;
using MathNet.Symbolics;
using DevExpress.XtraReports.UI;
using DevExpress.XtraCharts;
using DevExpress.XtraPrinting;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Tasks;
using TelroLor;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.AdditionalInfo;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.Data.Measurements;
using FENROBEX.CommonReport.Output;
using FENROBEX.CommonReport.Enums;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using System.Drawing.Imaging;
using FENROBEX.CommonTask;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.Translator;

namespace FENROBEX.CommonReport
{
    public abstract partial class BaseReportTask : FENROBEX.Data.Tasks.BaseTask, FENROBEX.AddOn.Views.Tasks.ITask, IDisposable
    {
        #region Methods

        #region Run task New

        
        /// <summary>
        /// Copies the additional report info onto the main summary, and copies the two
        /// per-parameter harmonic trend flags onto each statistic summary whose code has an entry
        /// in PrmCodeToAdditionalInfoMap.
        /// </summary>
        private static void AddReportAdditionalInfo(
            ComplianceSummary complianceSummaryAllTimeRangeMain, 
            AdditionalReportInfo additionalReportInfo)
        {
            // A null info leaves the summary untouched, including its existing
            // AdditionalReportInfo.
            if (additionalReportInfo != null)
            {
                complianceSummaryAllTimeRangeMain.AdditionalReportInfo = additionalReportInfo;

                // With no per-parameter map only the report-level info is set, and the summaries
                // keep their current trend flags.
                if (additionalReportInfo.PrmCodeToAdditionalInfoMap != null)
                {
                    for (int i = 0; i < complianceSummaryAllTimeRangeMain.ParamsSummaryList.Count; i++)
                    {
                        string paramCode = complianceSummaryAllTimeRangeMain.ParamsSummaryList[i].ParamCode;
                        AdditionalReportChapterInfo additionalReportChapterInfo;
                        // Both conditions must hold: the code must have an entry and the summary
                        // must be the statistic subtype. Other summary kinds, or codes without an
                        // entry, keep their flags.
                        if (additionalReportInfo.PrmCodeToAdditionalInfoMap.TryGetValue(paramCode, out additionalReportChapterInfo)
                            && complianceSummaryAllTimeRangeMain.ParamsSummaryList[i] is ComplianceStatisticParamSummary)
                        {
                            ComplianceStatisticParamSummary complianceStatisticParamSummary = complianceSummaryAllTimeRangeMain.ParamsSummaryList[i] as ComplianceStatisticParamSummary;
                            complianceStatisticParamSummary.IsShowTrendForDailyFailedHarmonic = additionalReportChapterInfo.IsShowTrendForDailyFailedHarmonic;
                            complianceStatisticParamSummary.IsShowTrendForFailedHarmonicInAllComplianceTimeRnage = additionalReportChapterInfo.IsShowTrendForFailedHarmonicInAllComplianceTimeRnage;
                        }
                    }
                }

            }
        }


        /// <summary>
        /// Produces one component's PDF report. It prepares the failed-measurement and chart maps
        /// from the selected statistic parameters, fetches chart data, builds and exports the
        /// report, moves the file, and records its path in outputFiles under componentPhysicalName.
        /// It returns Cancelled as soon as _stopTask is seen at any checkpoint, otherwise
        /// FinishedSuccessfully.
        /// </summary>
        private TaskStateCode BuildReport(
            ComplianceSummary complianceSummaryAllTimeRangeMain,
            ComplianceParametersSelection complianceParametersSelection,
            PQZTimeSpan clientUTCOffset,
            uint feeder,
            Guid componentPhysicalName,
            string complianceTypeStr,
            long? eventid,
            double singleCompProgressOutOfTotal,
            PQZDateTime complianceStartTime,
            Dictionary<EventClass, List<uint>> eventClassToConfIDMap,
            List<ComplianceSummary> complianceSummaryAllTimeRangeList,
            ComplianceData complianceData,
            ref Dictionary<Guid, Tuple<string,List<string>>> outputFiles)
        {
            // Chart info per parameter code. It is filled during preparation and then handed
            // unchanged to BuildPQReport.
            Dictionary<string, List<CompliancePrmChartInfo>> paramToCompliancePrmChartInfoList = new Dictionary<string, List<CompliancePrmChartInfo>>();
            /////////////////
            Dictionary<string, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>> eventsListMapFromParamCodeToFailedMPList = new Dictionary<string, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>>();
            // Failed measurement parameters grouped per chapter-and-chart code and time range.
            // These maps are all filled by PrepareComplianceResForDataRequestsAndForBuildingReport
            // through ref and then drive GetDataForReportCharts.
            Dictionary<ComplianceChapterAndChartCode, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>> failedMPListMapFromChapterAndChartCode = new Dictionary<ComplianceChapterAndChartCode, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>>();

            // All failed measurements per parameter key and time range. When the flag events are
            // shared, only its first entry is used.
            Dictionary<string, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>> paramToListAllOfFailedMeasur = new Dictionary<string, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>>();
            /////////////////

            Dictionary<ComplianceChapterAndChartCode, Dictionary<TimeRangeInTicks, ComplianceStatisticsPrmData>> chartToStatisticComplianceMap = new Dictionary<ComplianceChapterAndChartCode, Dictionary<TimeRangeInTicks, ComplianceStatisticsPrmData>>();

            // Decides the keying for the whole run. With shared flag events, every parameter is
            // prepared under the one placeholder key "prmCode" and the data is fetched in a single
            // combined request; otherwise each parameter uses its own code.
            bool isAllPrmsFlagEventsTheSame = complianceData.IsAllPrmsFlagEventsTheSame;
            string prmCodeMain = "prmCode";

            foreach (var prmCodeToCompSummary in complianceSummaryAllTimeRangeMain.ParamsSummaryList)
            {
                // Only Statistics-type parameter summaries take part in chart preparation; other
                // types are skipped here.
                if (prmCodeToCompSummary.ComplianceParameterType == ComplianceParameterEnum.Statistics)
                {
                    bool isSelected;
                    // A parameter counts as selected when there is no selection object or its code
                    // is missing from the selection map; only an explicit false excludes it.
                    if (complianceParametersSelection == null || !complianceParametersSelection.ComplianceParamSelectionMap.TryGetValue(prmCodeToCompSummary.ParamCode.ToString(), out isSelected))
                    {
                        isSelected = true;
                    }
                    if (!isSelected)
                    {
                        continue;
                    }

                    // The as-cast relies on every Statistics-type summary being a
                    // ComplianceStatisticParamSummary; any other type would give null and fail on
                    // the next line.
                    ComplianceStatisticParamSummary complianceStatisticParamSummaryMain = prmCodeToCompSummary as ComplianceStatisticParamSummary;

                    // Summaries whose result type is HasSyncWF are not prepared for charts.
                    if (complianceStatisticParamSummaryMain.ComplianceResultType == ComplianceResultEnum.HasSyncWF)
                    {
                        continue;
                    }

                    // Only the first sync interval's time range is used. First() throws if the map
                    // is empty, so each prepared summary must carry at least one interval.
                    Tuple<long, long> complianceTimeRangeMain = complianceStatisticParamSummaryMain.SyncIntervalToComplianceTimeRangeMap.First().Value;

                    if (!isAllPrmsFlagEventsTheSame)
                    {
                        // Only in per-parameter mode does the key follow the current code; in
                        // shared mode it stays "prmCode" for every call.
                        prmCodeMain = complianceStatisticParamSummaryMain.ParamCode;
                    }
                    PrepareComplianceResForDataRequestsAndForBuildingReport(prmCodeMain, paramToCompliancePrmChartInfoList, ref eventsListMapFromParamCodeToFailedMPList, ref failedMPListMapFromChapterAndChartCode, ref chartToStatisticComplianceMap, ref paramToListAllOfFailedMeasur, complianceStatisticParamSummaryMain, complianceTimeRangeMain);
                }
            }
            if (_stopTask)
            {
                return TaskStateCode.Cancelled;
            }
            FENROBEXResponse wfGraphResponseMain;
            Dictionary<string, FENROBEXResponse> prmCodeToChartsInfoResponseMap;
            Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> chapterAndChartCodeToWFGraphResponseMap;
            Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> chapterAndChartCodeToChartsInfoResponseMap;

            // Shared mode fetches once with single event and failed-measurement sets instead of
            // per-parameter maps.
            if (isAllPrmsFlagEventsTheSame)
            {
                Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>> eventsFailedMPListMain = new Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>();
                Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>> allOfFailedMeasurMain = new Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>();
                // Takes the first prepared entry when there is one; with nothing prepared, the
                // empty default sets are sent instead.
                if (eventsListMapFromParamCodeToFailedMPList.Count > 0)
                {
                    eventsFailedMPListMain = eventsListMapFromParamCodeToFailedMPList.First().Value;
                }
                if (paramToListAllOfFailedMeasur.Count > 0)
                {
                    allOfFailedMeasurMain = paramToListAllOfFailedMeasur.First().Value;
                }

                GetDataForReportCharts(
                    componentPhysicalName,
                    clientUTCOffset.TicksTelroLor,
                    singleCompProgressOutOfTotal, 
                    eventsFailedMPListMain,
                    failedMPListMapFromChapterAndChartCode,
                    chartToStatisticComplianceMap,
                    allOfFailedMeasurMain,
                    out chapterAndChartCodeToWFGraphResponseMap,
                    out chapterAndChartCodeToChartsInfoResponseMap,
                    out wfGraphResponseMain,
                    complianceSummaryAllTimeRangeMain);

                // Wraps the single combined response under the All key, so BuildPQReport gets the
                // same map shape as in per-parameter mode.
                prmCodeToChartsInfoResponseMap = new Dictionary<string, FENROBEXResponse>() { { PrmsOfChartResEnum.All.ToString(), wfGraphResponseMain } };
            }
            else
            {
                // Per-parameter mode passes the full maps plus the event-class configuration IDs
                // and compliance data, and gets a response per parameter code back.
                GetDataForReportCharts(
                    componentPhysicalName,
                    clientUTCOffset.TicksTelroLor,
                    singleCompProgressOutOfTotal,
                    eventsListMapFromParamCodeToFailedMPList,
                    failedMPListMapFromChapterAndChartCode,
                    chartToStatisticComplianceMap,
                    paramToListAllOfFailedMeasur,
                    eventClassToConfIDMap,
                    complianceData,
                    out chapterAndChartCodeToWFGraphResponseMap,
                    out chapterAndChartCodeToChartsInfoResponseMap,
                    out prmCodeToChartsInfoResponseMap,
                    complianceSummaryAllTimeRangeMain);
            }

            if (_stopTask)
            {
                return TaskStateCode.Cancelled;
            }

            // Looks up the unique name, output file name and virtual name for this component and
            // feeder; the virtual name goes into the report and the unique name into the output
            // file and the outputFiles entry.
            GetReportConfigurations(componentPhysicalName, feeder, out string uniqueName, out string outputFileName, out string virtualName);
            // Dereferences AdditionalReportInfo without a null check, so it must already be set on
            // the main summary, for instance through AddReportAdditionalInfo.
            GetFooterConfs(componentPhysicalName, complianceSummaryAllTimeRangeMain.AdditionalReportInfo.ConfigurationForFooter, out string[] footerConfs);

            // Switches the engine state to CreateLayout only once overall progress has reached 90.
            if (_taskState.Progress >= 90)
            {
                this.HandleEngineStateChange(TaskStateCode.CreateLayout, "Build PQ Report");
            }
            // Passes 5 as this phase's progress value for the component's share; 10 is passed
            // after the file has been stored.
            this.HanldeEngineProgressChange(singleCompProgressOutOfTotal, 5);


            List<EventsData> eventsDataFromwfGraphResponse = new List<EventsData>();
            // Passed by ref, so BuildPQReport can change it.
            bool isGroupBuilding = true;

            if (_stopTask)
            {
                return TaskStateCode.Cancelled;
            }

            List<ComplianceBaseParamSummary> paramsOfChartsAddedForBuildReport = new List<ComplianceBaseParamSummary>();

            var prmsCompCount = complianceSummaryAllTimeRangeMain.ParamsSummaryList.Count;

            // Splits the build-report progress budget evenly over the parameter summaries. For
            // example, a budget of 40 over 8 summaries gives 5 per summary.
            var progUnit = BUILD_REPORT_PERCENT / prmsCompCount;

            MasterReportBase reportToExport = BuildPQReport(clientUTCOffset,
                                                            componentPhysicalName,
                                                            virtualName,
                                                            complianceTypeStr, 
                                                            singleCompProgressOutOfTotal,
                                                            complianceParametersSelection,
                                                            complianceSummaryAllTimeRangeMain,
                                                            footerConfs,
                                                            complianceSummaryAllTimeRangeList,
                                                            paramToCompliancePrmChartInfoList,
                                                            chapterAndChartCodeToWFGraphResponseMap,
                                                            chapterAndChartCodeToChartsInfoResponseMap,
                                                            prmCodeToChartsInfoResponseMap,
                                                            uniqueName,
                                                            outputFileName,
                                                            ref isGroupBuilding,
                                                            paramsOfChartsAddedForBuildReport,
                                                            progUnit,
                                                            complianceSummaryAllTimeRangeMain.ReportImagePath
                                                        );


            if (_stopTask)
            {
                return TaskStateCode.Cancelled;
            }

                PQZTimeSpan fileNameUtcOffset = clientUTCOffset;
                // Shifts the compliance start by the client offset before taking its tick value,
                // which BuildOutput receives for naming the output.
                long complianceStartTimeStampMsInUTC = (complianceStartTime + fileNameUtcOffset).TicksTelroLor;
                PQReportOutput output = BuildOutput(complianceSummaryAllTimeRangeMain.ComplianceName, componentPhysicalName, uniqueName, complianceStartTimeStampMsInUTC, eventid);
                // The output is registered in _outputs before export, so it is listed even if the
                // later move changes its path.
                this._outputs.Add(output);

                // The output directory is created on demand, right before the PDF is written to
                // output.OutputFullName.
                if (!Directory.Exists(this._outputDirectory))
                {
                    Directory.CreateDirectory(this._outputDirectory);
                }

                reportToExport.ExportReportToPDF(output.OutputFullName);

            
            string customPathVal;
            // Only the presence of the custom auto-report path setting matters here. The value
            // itself is not read, and the custom-path handler receives the whole container
            // instead.
            if (_confAndValContainer.TryGetConfigurationValue(StandardConfigurationEnum.TASK_DEFAULT_AUTO_REPORT_PATH, out customPathVal))
            { 
                HandleReportMoveFilesToCustomPath(_confAndValContainer, output, componentPhysicalName, uniqueName, feeder);
            }
            else if (!string.IsNullOrEmpty(this._defaultFolderPath))
            {
               // The move returns the path actually in effect, which is the original one if the
               // move failed, so OutputFullName stays accurate.
               output.OutputFullName = MoveOutputFilesToDefaultFolder(this._defaultFolderPath, output.OutputFullName);
            }


            // The first report for a component creates its entry with the unique name; later
            // reports for the same component only append their paths.
            if (!outputFiles.TryGetValue(componentPhysicalName, out var outputFilesVal))
            {
                outputFilesVal = new Tuple<string, List<string>>(uniqueName, new List<string>());
                outputFiles.Add(componentPhysicalName, outputFilesVal);
            }

            outputFilesVal.Item2.Add(output.OutputFullName);

            if (_stopTask)
            {
                return TaskStateCode.Cancelled;
            }

            this.HanldeEngineProgressChange(singleCompProgressOutOfTotal, 10);
            return TaskStateCode.FinishedSuccessfully;


        }



        /// <summary>
        /// Builds one combined PDF for several component-feeder pairs. Without a map, or with an
        /// empty one, it returns Error before any work. Naming, custom-path handling and the
        /// outputFiles entry all use the first key in compFeederToComplianceSummary.
        /// </summary>
        private TaskStateCode BuildPQSummaryReportForMultipleComponents(
            ComplianceSummary complianceSummaryAllTimeRangeMain,
            ComplianceParametersSelection complianceParametersSelection,
            PQZTimeSpan clientUTCOffset,
            string complianceTypeStr,
            long? eventid,
            double singleCompProgressOutOfTotal,
            PQZDateTime complianceStartTime,
            List<ComplianceSummary> complianceSummaryAllTimeRangeList,
            ref Dictionary<Guid, Tuple<string, List<string>>> outputFiles,
            Dictionary<Tuple<Guid, uint>, List<ComplianceSummary>> compFeederToComplianceSummary,
            Dictionary<Tuple<Guid, uint>, Tuple<string, string>> compFeederToVirtualName=null,
            bool isInLandscape = false)
        {
            Dictionary<string, List<CompliancePrmChartInfo>> paramToCompliancePrmChartInfoList = new Dictionary<string, List<CompliancePrmChartInfo>>();

            if (compFeederToComplianceSummary == null || compFeederToComplianceSummary.Keys == null || compFeederToComplianceSummary.Keys.Count == 0)
            {
                return TaskStateCode.Error;
            }

            string uniqueName;
            string outputFileName;
            string virtualName;

            // Applies the same selection, Statistics and HasSyncWF filters as BuildReport, but
            // prepares no chart maps. Its First() call still requires each remaining summary to
            // have at least one sync interval.
            foreach (var prmCodeToCompSummary in complianceSummaryAllTimeRangeMain.ParamsSummaryList)
            {
                if (prmCodeToCompSummary.ComplianceParameterType == ComplianceParameterEnum.Statistics)
                {

                    bool isSelected;
                    if (complianceParametersSelection == null || !complianceParametersSelection.ComplianceParamSelectionMap.TryGetValue(prmCodeToCompSummary.ParamCode.ToString(), out isSelected))
                    {
                        isSelected = true;
                    }
                    if (!isSelected)
                    {
                        continue;
                    }

                    ComplianceStatisticParamSummary complianceStatisticParamSummaryMain = prmCodeToCompSummary as ComplianceStatisticParamSummary;

                    if (complianceStatisticParamSummaryMain.ComplianceResultType == ComplianceResultEnum.HasSyncWF)
                    {
                       
                        continue;
                    }

                    KeyValuePair<SyncInterval, Tuple<long, long>> syncIntervalToComplianceTimeRangeMap = complianceStatisticParamSummaryMain.SyncIntervalToComplianceTimeRangeMap.First();
                    Tuple<long, long> complianceTimeRangeMain = syncIntervalToComplianceTimeRangeMap.Value;
                }
            }
            if (_stopTask)
            {
                return TaskStateCode.Cancelled;
            }




            if (compFeederToComplianceSummary != null)
            {
                // A missing virtual-name map is created here, so the fill loop below always has a
                // target.
                if (compFeederToVirtualName == null)
                {
                    compFeederToVirtualName = new Dictionary<Tuple<Guid, uint>, Tuple<string, string>>();
                }

                // Fills or overwrites a (unique name, virtual name) pair for every
                // component-feeder key, replacing any entry the caller had passed for the same
                // key.
                foreach (var item in compFeederToComplianceSummary)
                {
                    GetReportConfigurations(item.Key.Item1, item.Key.Item2, out string uniqueNameAlt, out string outputFileNameAlt, out string virtualNameAlt);
                    compFeederToVirtualName[new Tuple<Guid, uint>(item.Key.Item1, item.Key.Item2)] = new Tuple<string, string>(uniqueNameAlt, virtualNameAlt);
                }
            }
            
            // The report's own names come from the first component-feeder pair.
            GetReportConfigurations(compFeederToComplianceSummary.Keys.First().Item1, compFeederToComplianceSummary.Keys.First().Item2, out uniqueName, out outputFileName, out virtualName);

            if (_taskState.Progress >= 90)
            {
                this.HandleEngineStateChange(TaskStateCode.CreateLayout, "Build PQ Report");
            }
            this.HanldeEngineProgressChange(singleCompProgressOutOfTotal, 5);


            List<EventsData> eventsDataFromwfGraphResponse = new List<EventsData>();
            bool isGroupBuilding = true;

            if (_stopTask)
            {
                return TaskStateCode.Cancelled;
            }

            List<ComplianceBaseParamSummary> paramsOfChartsAddedForBuildReport = new List<ComplianceBaseParamSummary>();

            var prmsCompCount = complianceSummaryAllTimeRangeMain.ParamsSummaryList.Count;

            // Same per-summary progress split as in BuildReport, based on the main summary's
            // parameter count.
            var progUnit = BUILD_REPORT_PERCENT / prmsCompCount;

            // Both chart-response maps are passed as null, so the summary report is built without
            // fetched waveform or chart data.
            MasterReportBase reportToExport = BuildPQSummaryReportForMultipleComponents(clientUTCOffset,
                                                            compFeederToComplianceSummary.Keys.First().Item1,
                                                            virtualName,
                                                            complianceTypeStr,
                                                            singleCompProgressOutOfTotal,
                                                            complianceParametersSelection,
                                                            complianceSummaryAllTimeRangeMain,
                                                            complianceSummaryAllTimeRangeList,
                                                            paramToCompliancePrmChartInfoList,
                                                            null,
                                                            null,
                                                            uniqueName,
                                                            outputFileName,
                                                            ref isGroupBuilding,
                                                            paramsOfChartsAddedForBuildReport,
                                                            progUnit,
                                                            complianceSummaryAllTimeRangeMain.ReportImagePath,
                                                            compFeederToComplianceSummary,
                                                            compFeederToVirtualName,
                                                            isInLandscape
                                                        );


            if (_stopTask)
            {
                return TaskStateCode.Cancelled;
            }


            PQZTimeSpan fileNameUtcOffset = clientUTCOffset;
            long complianceStartTimeStampMsInUTC = (complianceStartTime + fileNameUtcOffset).TicksTelroLor;
            
            // When the name map covers more than one pair, the file gets the translated "Summary"
            // label, with "Summary" as the fallback; a single pair keeps its unique name.
            var virtualNameTemp = (compFeederToVirtualName != null && compFeederToVirtualName.Count > 1) ? TranslateOrSetDefault("Common_COMPLIANCE_SUMMARY_REPORT", "Summary") : uniqueName;
     
            // Guid.Empty is passed as the component, because the file is not tied to one
            // component.
            PQReportOutput output = BuildOutput(complianceSummaryAllTimeRangeMain.ComplianceName, Guid.Empty, virtualNameTemp, complianceStartTimeStampMsInUTC, eventid);

            this._outputs.Add(output);

            if (!Directory.Exists(this._outputDirectory))
            {
                Directory.CreateDirectory(this._outputDirectory);
            }
            
            reportToExport.ExportReportToPDF(output.OutputFullName);



            string customPathVal;

            if (_confAndValContainer.TryGetConfigurationValue(StandardConfigurationEnum.TASK_DEFAULT_AUTO_REPORT_PATH, out customPathVal))
            {
                // Custom-path handling uses the first pair's component and feeder, even when the
                // report covers several.
                HandleReportMoveFilesToCustomPath(_confAndValContainer, output, compFeederToComplianceSummary.Keys.First().Item1, uniqueName, compFeederToComplianceSummary.Keys.First().Item2);
            }
            else if (!string.IsNullOrEmpty(this._defaultFolderPath))
            {
                output.OutputFullName = MoveOutputFilesToDefaultFolder(this._defaultFolderPath, output.OutputFullName);
            }
            

            // The combined report's path is recorded under the first pair's component ID,
            // alongside any single-component reports for it.
            if (!outputFiles.TryGetValue(compFeederToComplianceSummary.Keys.First().Item1, out Tuple<string, List<string>> outputFilesVal))
            {
                outputFilesVal = new Tuple<string, List<string>>(uniqueName, new List<string>());
                outputFiles.Add(compFeederToComplianceSummary.Keys.First().Item1, outputFilesVal);
            }

            outputFilesVal.Item2.Add(output.OutputFullName);


            if (_stopTask)
            {
                return TaskStateCode.Cancelled;
            }

            this.HanldeEngineProgressChange(singleCompProgressOutOfTotal, 10);
            return TaskStateCode.FinishedSuccessfully;
        }



        /// <summary>
        /// Moves the file into the default folder and returns the new path, or the original path
        /// when the move fails; an existing file with
        /// the same name is never overwritten, because a free name is chosen first.
        /// </summary>
        protected string MoveOutputFilesToDefaultFolder(string defaultFolderPath, string filePath)
        {
            // Starts with the source path, so the catch block can fall back to it.
            string newFilePath = filePath;
            try
            {
                var fileName = Path.GetFileName(filePath);
                // The target is the folder plus the separator plus the source file name; for
                // example, folder "out" and file "a.pdf" give "out/a.pdf" on a system whose
                // separator is "/".
                newFilePath = $"{defaultFolderPath}{Path.DirectorySeparatorChar}{fileName}";

                // When the source file does not exist, no move takes place, yet the computed
                // target path is still returned.
                if (File.Exists(filePath))
                {
                    // Keeps asking GetNextFileFullName for another name until one is free, so an
                    // existing file is never replaced.
                    while (File.Exists(newFilePath))
                    {
                        //create a new file name
                        newFilePath = GetNextFileFullName(newFilePath);
                    }


                    File.Move(filePath, newFilePath);
                
                }

                
            }
            catch (Exception)
            {
                // Any failure, during naming or the move, makes the method return the original
                // path.
                newFilePath = filePath;
                
            }

            return newFilePath;
        }

        /// <summary>
        /// Requests a single compliance evaluation over the whole batch range and, on an OK status,
        /// replaces complianceSummaryAllTimeRangeMain with the parsed full summary and its flagged
        /// event IDs. The passed configuration container is changed in place.
        /// </summary>
        protected virtual void GetMainComplianceForLongEvaluationPeriod(
            ConfigurationParameterAndValueContainer configurationRequest,
            Guid componentPhysicalName,
            double singleCompProgressOutOfTotal,
            double calcSingleCompliancePercent,
            List<ComplianceSummary> complianceSummaryAllTimeRangeList,
            ref ComplianceSummary complianceSummaryAllTimeRangeMain)
        {
            // The range runs from the first summary's start to the last summary's end, so the list
            // must not be empty; First() and Last() would throw on an empty list.
            PQZDateTime startBatchTime = complianceSummaryAllTimeRangeList.First().StartComplianceTime;
            PQZDateTime endBatchTime = complianceSummaryAllTimeRangeList.Last().EndComplianceTime;



            StandardConfiguration evaluateStartTermField = new StandardConfiguration(StandardConfigurationEnum.EVALUATIONPERIOD_STARTTERM, FENROBEXType.PQZTIME);
            // Removing before adding replaces any existing start term instead of adding a second
            // one.
            configurationRequest.Remove(evaluateStartTermField);
            FENROBEXValue<PQZDateTime> startBatchTimeVal = new FENROBEXValue<PQZDateTime>(startBatchTime, FENROBEXType.PQZTIME);
            var startBatchTimeAndVal = new ConfigurationParameterAndValue(StandardConfigurationEnum.EVALUATIONPERIOD_STARTTERM, startBatchTimeVal);
            configurationRequest.Add(startBatchTimeAndVal);

            StandardConfiguration evaluateEndTermField = new StandardConfiguration(StandardConfigurationEnum.EVALUATIONPERIOD_ENDTERM, FENROBEXType.PQZTIME);
            // Same replace pattern for the end term.
            configurationRequest.Remove(evaluateEndTermField);
            FENROBEXValue<PQZDateTime> endBatchTimeVal = new FENROBEXValue<PQZDateTime>(endBatchTime, FENROBEXType.PQZTIME);
            var endBatchTimeAndVal = new ConfigurationParameterAndValue(StandardConfigurationEnum.EVALUATIONPERIOD_ENDTERM, endBatchTimeVal);
            configurationRequest.Add(endBatchTimeAndVal);


            //4.1.36 #758 
            CustomConfiguration createCompSumInLandscapeField = new CustomConfiguration("TASK_CREATE_COMPLIANCE_SUMMARY_IN_LANDSCAPE", FENROBEXType.BOOL);
            StandardConfiguration includeAllComponentsConclusionsConfig = new StandardConfiguration(StandardConfigurationEnum.INCLUDE_ALL_COMPONENTS_CONCLUSIONS, FENROBEXType.BOOL);
            // The conclusions setting is forced to false only when landscape mode is on and the
            // setting is already in the request. If it is absent, it is not added.
            if (configurationRequest.TryGetConfigurationValue<bool>(createCompSumInLandscapeField, out bool isInLandscape))
            {
                if (isInLandscape && configurationRequest.Contains(includeAllComponentsConclusionsConfig))
                {
                    configurationRequest.Remove(includeAllComponentsConclusionsConfig);
                    configurationRequest.AddParamWithValue(includeAllComponentsConclusionsConfig, false);
                }
            }


            // The request is one GetCompliance record for this component, carrying the edited
            // configuration container.
            OperationRequestRecord complianceGetReportRecord = new OperationRequestRecord(componentPhysicalName, OperationType.GetCompliance, configurationRequest);
            FENROBEXRequest complianceGetReportRequest = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            complianceGetReportRequest.AddRecord(complianceGetReportRecord);

            // The request is serialized to XML, sent through the _xmlRequest delegate, and the
            // reply is parsed back into a response message.
            string xmlRequestForReport = PQZxmlWriter.WriteMessage(complianceGetReportRequest, true);
            string xmlResponseForReport = _xmlRequest(xmlRequestForReport);
            FENROBEXResponse responseForReport = (FENROBEXResponse)PQZxmlReader.ReadMessage(xmlResponseForReport);

            // Progress is reported once the reply arrives, whether or not its status is OK.
            this.HanldeEngineProgressChange(singleCompProgressOutOfTotal, calcSingleCompliancePercent);

            // Only the first record is read, and it is expected to be an OperationResponseRecord.
            OperationResponseRecord complianceResponseRecordForReport = responseForReport.GetRecord(0) as OperationResponseRecord;

            // On any status other than OK the ref summary is left as the caller passed it.
            if (complianceResponseRecordForReport.Status == PQZStatus.OK)
            {
                // The full summary arrives as a list of strings; only the first is parsed, so an
                // empty list would throw here.
                string complianceFullSummaryForPeriodString = complianceResponseRecordForReport.OperationConfigurationResult.GetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.STD_COMPLIANCE_FULL_SUMMARY).First();
                complianceSummaryAllTimeRangeMain = PowerQualityUtility.ParseComplianceFullSummaryString(complianceFullSummaryForPeriodString);

                ListValuesContainer<uint> eventsIDs;
                // Flagged event IDs are copied into a new list only when the response carries
                // them; otherwise the parsed summary keeps the IDs it came with.
                if (complianceResponseRecordForReport.OperationConfigurationResult.TryGetConfigurationValue(StandardConfigurationEnum.COMPLIANCE_FLAGGED_EVENTS_IDS, out eventsIDs))
                {
                    complianceSummaryAllTimeRangeMain.FlaggedEventsIDs = new List<uint>(eventsIDs);
                }
            }
        }

        #endregion Run task New





        #endregion Methods

    }

}
