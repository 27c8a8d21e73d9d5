/*
 * Report task plug-in that builds the Belarus GOST power-quality compliance report. BuildPQReport
 * first creates the master report with four fixed front pages, then walks the parameter summaries
 * in list order. Statistics parameters become statistic sub-reports, each followed by a page
 * break. Events parameters are collected into the caller's list and rendered afterwards by
 * HandleEventsPrms, which can end with a total event summary table. The Build* overrides make the
 * base helpers create Belarus-specific report types, which the casts in this file depend on. The
 * factory class is the add-in entry point: it stores the request delegates from Initialize and
 * passes them to each task it creates.
 */
using DevExpress.XtraReports.UI;
using FENROBEX.AddOn.Views.Common;
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.CommonReport;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.PowerQuality.Rules;
using TelroLor;
using System;
using System.AddIn;
using System.AddIn.Pipeline;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace FENROBEX.Tasks.ExportBelarusGOSTTask
{
    public class ExportBelarusGOSTTask : BaseReportTask, ITask
    {
        private const string DEFAULT_BASE_MESSAGES_DIRECTORY = "Messages";

        private const string LOCAL_ASSEMBLY_NAME = "FENROBEX.Tasks.ExportBelarusGOSTMessages.dll";
        /// <summary>
        /// Together with the resource path below, these overrides give BaseReportTask the message
        /// assembly's file name and the embedded XML resource inside it for this task's texts.
        /// </summary>
        protected override string LocalAssemblyName { get { return LOCAL_ASSEMBLY_NAME; } }

        private const string LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH_IN_ASSEMBLY = "FENROBEX.Tasks.ExportBelarusGOSTMessages.Messages.PQSGOST.xml";
        protected override string LocalDefaultLanguageResourcePathInAssembly { get { return LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH_IN_ASSEMBLY; } }


        /// <summary>
        /// All delegates and identifiers go straight to BaseReportTask; this class keeps no
        /// constructor state of its own.
        /// </summary>
        public ExportBelarusGOSTTask
        (
            Action<byte[], Action<byte[]>> binaryAsyncRequest,
            Action<string, Action<string>> xmlAsyncRequest,
            Func<byte[], byte[]> binaryRequest,
            Func<string, string> xmlRequest,
            Guid taskID,
            string taskName,
            string preTranslationStr
        ) : base(binaryAsyncRequest, xmlAsyncRequest, binaryRequest, xmlRequest, taskID, taskName, preTranslationStr)
        { }

        public override string ReportName
        {
            get
            {
                return "ГОСТ";
            }
        }

        /// <summary>
        /// The ref flag isPageBreakFromLastPrm carries across calls. A statistics parameter adds a
        /// leading page break only when the parameter before it, possibly from an earlier call, did
        /// not already end with one.
        /// </summary>
        protected override MasterReportBase BuildPQReport
        (
            PQZTimeSpan clientUTCOffset,
            Guid componentPhysicalName,
            string feederName,
            string complianceTypeStr,
            double singleCompProgressOutOfTotal,
            ComplianceParametersSelection complianceParametersSelection,
            ComplianceSummary complianceSummaryAllTimeRangeMain,
            string[] footerConfVal,
            List<ComplianceSummary> complianceSummaryAllTimeRangeList,
            Dictionary<string, List<CompliancePrmChartInfo>> complianceParamNameToPrmData,
            Dictionary<ComplianceChapterAndChartCode, Data.RecordsContainer.FENROBEXResponse> prmCodeToResComplianceData,
            Dictionary<ComplianceChapterAndChartCode, Data.RecordsContainer.FENROBEXResponse> complianceChapterAndStatisticChartToResData,
            Dictionary<string, Data.RecordsContainer.FENROBEXResponse> resComplianceScatterData,
            string componentVirualName,
            string componentUnitType,
            ref bool isPageBreakFromLastPrm,
            List<ComplianceBaseParamSummary> complianceEventParamSummaryList,
            double chapterPercentOutOfTotal,
            string reportImagePath
        )
        {
            // The front pages are built first so that they come before every parameter chapter.
            MasterReportBase masterReport = HandleBelarusMasterReport(clientUTCOffset, complianceTypeStr, complianceParametersSelection, complianceSummaryAllTimeRangeMain, componentVirualName, feederName, componentUnitType, reportImagePath);

            // Add Network Nominal to all relevant Prms
            _networkNominal = complianceSummaryAllTimeRangeMain.NetworkNominal;
            // _networkNominal is read again by GetPrmDesc inside HandleEventsPrms, so it must be
            // set before that call.
            LoadPrmDescriptionMap(componentPhysicalName, complianceTypeStr);

            // The index i is passed as the chapter number, so numbering follows position in
            // ParamsSummaryList, skipped entries included. For example, with [NotPerformed,
            // Statistics] the statistic gets chapter 1.
            for (int i = 0; i < complianceSummaryAllTimeRangeMain.ParamsSummaryList.Count; i++)
            {
                var paramSumm = complianceSummaryAllTimeRangeMain.ParamsSummaryList[i];

                // NotPerformed and NotIncluded entries are skipped completely: they add no page
                // break and leave the flag unchanged.
                if (paramSumm.ComplianceResultType != ComplianceResultEnum.NotPerformed && paramSumm.ComplianceResultType != ComplianceResultEnum.NotIncluded)
                {
                    // The leading break is added only when the previous parameter did not end with
                    // one.
                    if (!isPageBreakFromLastPrm && paramSumm.ComplianceParameterType == ComplianceParameterEnum.Statistics)
                    {
                        masterReport.AddPageBreakToMasterReport();
                    }

                    if (paramSumm.ComplianceParameterType == ComplianceParameterEnum.Statistics)
                    {
                        bool shouldCalcPrm;
                        // A null selection, or a map with no entry for this code, means the
                        // parameter is included. An entry set to false suppresses only the
                        // sub-report; the trailing break below still runs.
                        if (complianceParametersSelection == null || (!complianceParametersSelection.ComplianceParamSelectionMap.TryGetValue(paramSumm.ParamCode.ToString(), out shouldCalcPrm)))
                        {
                            shouldCalcPrm = true;
                        }

                        if (shouldCalcPrm)
                        {
                            FENROBEX.Data.RecordsContainer.FENROBEXResponse scatterData = null;
                            // When there is exactly one scatter response, it is used for every
                            // parameter whatever its key. Otherwise it is looked up by ParamCode
                            // and stays null when absent.
                            if (resComplianceScatterData.Count == 1)
                            {
                                scatterData = resComplianceScatterData.First().Value;
                            }
                            else
                            {
                                resComplianceScatterData.TryGetValue(paramSumm.ParamCode, out scatterData);
                            }
                            StatisticParamReportBase statSubReport = HandleStatisticPrm(clientUTCOffset, componentPhysicalName, complianceSummaryAllTimeRangeMain, complianceSummaryAllTimeRangeList, complianceParamNameToPrmData, prmCodeToResComplianceData, complianceChapterAndStatisticChartToResData, scatterData, i); // Trend and Avg parameters
                            if (statSubReport != null)
                            {
                                masterReport.AddSubReprtToMasterReport(statSubReport);
                            }
                        }
                    }
                    else if (paramSumm.ComplianceParameterType == ComplianceParameterEnum.Events) // Events parameters
                    {
                        // Events parameters are only queued here and rendered after all
                        // statistics. The list belongs to the caller and may already hold entries.
                        complianceEventParamSummaryList.Add(paramSumm);
                    }

                    // Every included statistics parameter reports progress and ends with a page
                    // break, and the flag records that break for the next parameter.
                    if (paramSumm.ComplianceParameterType == ComplianceParameterEnum.Statistics)
                    {
                        isPageBreakFromLastPrm = true;
                        HanldeEngineProgressChange(new double[] { singleCompProgressOutOfTotal, chapterPercentOutOfTotal });
                        masterReport.AddPageBreakToMasterReport();
                    }
                    else
                    {
                        // An events parameter clears the flag, so the next statistics parameter
                        // starts with its own break.
                        isPageBreakFromLastPrm = false;
                    }
                }
            }

            // Events are rendered after the whole loop, so they follow every statistics chapter.
            HandleEventsPrms(componentPhysicalName, complianceSummaryAllTimeRangeMain, clientUTCOffset, masterReport, complianceEventParamSummaryList);

            return masterReport;
        }


        protected MasterReportBase HandleBelarusMasterReport(PQZTimeSpan clientUTCOffset, string complianceTypeStr, ComplianceParametersSelection complianceParametersSelection, ComplianceSummary complianceSummaryAllTimeRangeMain, string componentVirualName, string feederName, string componentUnitType, string reportImagePath)
        {
            // The cast requires AddVendorPicture to return a BelarusGOSTMasterReport.
            // BuildMasterReport below is the override that creates that type.
            BelarusGOSTMasterReport belarusMasterReport = (BelarusGOSTMasterReport)this.AddVendorPicture(complianceSummaryAllTimeRangeMain, complianceTypeStr, reportImagePath, reportInLandscape: false);

            belarusMasterReport.TopMargin.HeightF = 135F;
            belarusMasterReport.BottomMargin.HeightF = 48F;

            // The version string is shown on the second page.
            string version = GetReportVersion();

            // Add page info
            belarusMasterReport.AddCompliancePageInfo(complianceSummaryAllTimeRangeMain.ComplianceName, complianceSummaryAllTimeRangeMain.AdditionalReportInfo.FooterTag, null, _preTranslationStr, this);


            //First Page
            BelarusGOSTMasterReport firstPage = new BelarusGOSTMasterReport(CustomStyles.ControlStyleContainer.Values, 40, reportInLandscape: false);
            // Each front page is its own master-report instance, added as a sub-report and
            // followed by a page break. The caller's isPageBreakFromLastPrm flag is not changed
            // here.
            firstPage.AddFirstPage();
            belarusMasterReport.AddSubReprtToMasterReport(firstPage);
            belarusMasterReport.AddPageBreakToMasterReport();


            BelarusGOSTMasterReport secondPageMasterReport = new BelarusGOSTMasterReport(CustomStyles.ControlStyleContainer.Values, 40, reportInLandscape: false);
            secondPageMasterReport.AddSecondPage(complianceSummaryAllTimeRangeMain, clientUTCOffset, componentVirualName, feederName, componentUnitType, version, "F3", _preTranslationStr, this);
            belarusMasterReport.AddSubReprtToMasterReport(secondPageMasterReport);
            belarusMasterReport.AddPageBreakToMasterReport();

            BelarusGOSTMasterReport thirdPageMasterReport = new BelarusGOSTMasterReport(CustomStyles.ControlStyleContainer.Values, 40, reportInLandscape: false);
            thirdPageMasterReport.AddThirdPage(complianceSummaryAllTimeRangeMain, complianceParametersSelection, _preTranslationStr, this);
            belarusMasterReport.AddSubReprtToMasterReport(thirdPageMasterReport);
            belarusMasterReport.AddPageBreakToMasterReport();

            BelarusGOSTMasterReport fourthPageMasterReport = new BelarusGOSTMasterReport(CustomStyles.ControlStyleContainer.Values, 40, reportInLandscape: false);
            fourthPageMasterReport.AddFourPage(complianceSummaryAllTimeRangeMain, complianceParametersSelection, _preTranslationStr, this);
            belarusMasterReport.AddSubReprtToMasterReport(fourthPageMasterReport);
            belarusMasterReport.AddPageBreakToMasterReport();

            return belarusMasterReport;
        }

        /// <summary>
        /// Side margin 40 matches the statistic and event sub-reports, so all parts line up.
        /// </summary>
        protected override MasterReportBase BuildMasterReport(bool reportInLandscape = false)
        {
            return new BelarusGOSTMasterReport(CustomStyles.ControlStyleContainer.Values, 40, reportInLandscape);
        }

        protected override StatisticParamReportBase BuildStatisticSubReport()
        {
            // The title is added at creation, so every statistic sub-report made through this hook
            // starts with it.
            BelarusGOSTStatisticParamReport statisticParamReport = new BelarusGOSTStatisticParamReport(CustomStyles.ControlStyleContainer.Values, 40);
            statisticParamReport.AddTitle();
            return statisticParamReport;
        }

        protected override EventParamReportBase BuildEventSubReport()
        {
            // The sub-report is created without a title; HandleEventsPrms decides when to add one.
            return new BelarusGOSTEventParamReport(CustomStyles.ControlStyleContainer.Values, sideMargin: 40);
        }

        protected override MasterReportBase AddVendorPicture(ComplianceSummary complianceSummaryAllTimeRangeMain, string taskDirectoryPath, string userImageURL, bool reportInLandscape = false)
        {
            return HandleMasterPrmCommonVendorPicture(complianceSummaryAllTimeRangeMain, taskDirectoryPath, userImageURL, reportInLandscape);
        }

        protected override StatisticParamReportBase HandleStatisticPrm(PQZTimeSpan clientUTCOffset, Guid componentPhysicalName, ComplianceSummary complianceSummaryAllTimeRangeMain, List<ComplianceSummary> complianceSummaryAllTimeRangeList, Dictionary<string, List<CompliancePrmChartInfo>> complianceParamNameToRegularPrmData, Dictionary<ComplianceChapterAndChartCode, Data.RecordsContainer.FENROBEXResponse> resComplianceData, Dictionary<ComplianceChapterAndChartCode, Data.RecordsContainer.FENROBEXResponse> complianceChapterAndStatisticChartToResData, Data.RecordsContainer.FENROBEXResponse resComplianceScatterData, int complianceChapterNum)
        {
            // The cast depends on BuildStatisticSubReport returning the Belarus type. The
            // signature block is appended only after the common builder has filled in the content,
            // so it comes last.
            BelarusGOSTStatisticParamReport statisticReport = (BelarusGOSTStatisticParamReport)this.HandleStatisticPrmCommon(clientUTCOffset, componentPhysicalName, complianceSummaryAllTimeRangeMain, complianceSummaryAllTimeRangeList, complianceParamNameToRegularPrmData, resComplianceData, complianceChapterAndStatisticChartToResData, resComplianceScatterData, complianceChapterNum, _preTranslationStr);
            statisticReport.AddTemplateForManualSignature();

            return statisticReport;
        }


        /// <summary>
        /// Each queued events parameter with an accepted result gets at most one sub-report built
        /// from its charts. Events gathered along the way feed an optional total summary table at
        /// the end.
        /// </summary>
        protected override void HandleEventsPrms(Guid compGuid, ComplianceSummary complianceSummary, PQZTimeSpan clientUTCOffset, MasterReportBase masterReport, List<ComplianceBaseParamSummary> complianceEventParamSummaryList)
        {
            // This list gathers events from Events tables, through the ref in AddTable, and from
            // ThresholdTableMultipleChart charts. It becomes the input of the final summary table.
            List<EventsData> allMasterEventsLst = new List<EventsData>();
            bool isMoreThanMaxEvents = false;
            // This flag is reset at the start of every iteration, so after the loop it reflects
            // only the last entry in the list.
            bool needToAddPageBreak = false;

            // Only the first ordinary sub-report gets the title; later ones skip it once the
            // counter is 1.
            var paramCounter = 0;

            foreach (ComplianceBaseParamSummary paramSumm in complianceEventParamSummaryList)
            {
                needToAddPageBreak = false;
                var compEventParam = paramSumm as ComplianceEventParamSummary;

                // Results outside these six types, such as NotPerformed, get no sub-report and add
                // nothing to the summary list.
                if (paramSumm.ComplianceResultType == ComplianceResultEnum.Fail || paramSumm.ComplianceResultType == ComplianceResultEnum.Pass ||
                    paramSumm.ComplianceResultType == ComplianceResultEnum.NoEvents || paramSumm.ComplianceResultType == ComplianceResultEnum.NoData ||
                    paramSumm.ComplianceResultType == ComplianceResultEnum.ResultIsEmpty || paramSumm.ComplianceResultType == ComplianceResultEnum.NotMeasured)
                {
                    BelarusGOSTEventParamReport eventReport = null;

                    // Create sub report for this param
                    if (compEventParam.ChartSummaryList.Count > 0)
                    {
                        var firstChart = compEventParam.ChartSummaryList[0] as ChartSummaryInfo;

                        // A sub-report is created unless the only chart is a DetectionThreshold
                        // chart. One DetectionThreshold chart leaves eventReport null, while two
                        // charts with a DetectionThreshold chart first create one.
                        if (compEventParam.ChartSummaryList.Count > 1 || firstChart == null || firstChart.ChartType != ChartTypeEnum.DetectionThreshold)
                        {
                            eventReport = (BelarusGOSTEventParamReport)this.BuildEventSubReport();
                            var translatedParamName = TranslateOrSetDefault(_preTranslationStr + "_" + compEventParam.ParamCode, compEventParam.ParamDisplayName);
                            var prmDescFormatted = GetPrmDesc(_preTranslationStr, (ComplianceBaseParamSummary)compEventParam, _networkNominal);
                            // A DetectionThreshold chart listed first always brings a title and
                            // does not advance the counter.
                            if (firstChart != null && firstChart.ChartType == ChartTypeEnum.DetectionThreshold) // Should be the only single chart or last
                            {
                                eventReport.AddTitle();
                            }
                            else if (paramCounter == 0)
                            {
                                eventReport.AddTitle();
                                paramCounter++;
                            }
                            // The header uses the translated name, falling back to
                            // ParamDisplayName when no translation exists.
                            eventReport.AddComplianceParamHeader(translatedParamName, prmDescFormatted);
                        }
                    }

                    bool needToAddManualTemplate = false;
                    bool needToAddSubReport = false;

                    for (int i = 0; i < compEventParam.ChartSummaryList.Count; i++)
                    {
                        var chartInfo = compEventParam.ChartSummaryList[i];

                        switch (chartInfo)
                        {
                            case ChartSummaryInfo cs:


                                switch (cs.ChartType)
                                {
                                    // Events Table
                                    case ChartTypeEnum.Events:
                                    case ChartTypeEnum.EventsWithConsecutives:
                                        // Both labels share this block, which branches again on
                                        // the chart type.
                                        if (cs.ChartType == ChartTypeEnum.Events)
                                        {
                                            needToAddSubReport = true;

                                            // Once set, isMoreThanMaxEvents is never cleared, so a
                                            // single parameter over the limit marks the final
                                            // summary.
                                            if (compEventParam.IsEventCountAboveLimit) // Occurs when complianceSummary.MaxNumOfDetailsEvents is reached
                                            {
                                                isMoreThanMaxEvents = true;
                                            }

                                            // AddTable also appends this parameter's events to
                                            // allMasterEventsLst through the ref.
                                            eventReport.AddTable(compEventParam.EventRulesSummaryList, ref allMasterEventsLst, _preTranslationStr, this);
                                        }
                                        else if (cs.ChartType == ChartTypeEnum.EventsWithConsecutives)
                                        {
                                            // This chart type alone triggers the signature block
                                            // and a page break after the sub-report.
                                            needToAddManualTemplate = true;
                                            needToAddSubReport = true;

                                            eventReport.AddTimeRangeTable(compEventParam.EventRulesSummaryList, clientUTCOffset, compEventParam, _preTranslationStr, this);

                                            // The per-parameter summary appears only when the
                                            // compliance summary asks for event totals.
                                            if (complianceSummary.IsNeedTotalEventsTableSummary)
                                            {
                                                eventReport.AddTimeRangeEventSummaryTable(compEventParam, compEventParam.EventRulesSummaryList,
                                                    complianceSummary.MaxNumOfDetailsEvents, clientUTCOffset, _preTranslationStr, this);
                                            }


                                        }
                                        break;

                                    case ChartTypeEnum.StaticTable:
                                        needToAddSubReport = true;
                                        string chartTitle = null;
                                        // With no title code, a null title is passed. Otherwise
                                        // the translation key is the prefix, "_" and the code,
                                        // with the code itself as fallback: prefix "P" and code
                                        // "X" give key "P_X".
                                        if (!string.IsNullOrEmpty(cs.ChartTitleCode))
                                        {
                                            chartTitle = TranslateOrSetDefault(_preTranslationStr + "_" + cs.ChartTitleCode, cs.ChartTitleCode);
                                        }

                                        DataTable statitctTable = cs.StaticTable;
                                        eventReport.AddStaticTable(statitctTable, cs.StaticTableHeader, chartTitle, _preTranslationStr, this);
                                        break;

                                    case ChartTypeEnum.ThresholdTableMultipleChart:
                                        // This chart does not set needToAddSubReport. Its events
                                        // only reach the summary list unless another chart causes
                                        // the sub-report to be added.
                                        if (compEventParam.IsEventCountAboveLimit) // Occurs when complianceSummary.MaxNumOfDetailsEvents is reached
                                        {
                                            isMoreThanMaxEvents = true;
                                        }
                                        foreach (EventBaseSummary eventSummary in compEventParam.EventRulesSummaryList)
                                        {
                                            allMasterEventsLst.AddRange(eventSummary.EventDataList);
                                        }
                                        break;
                                }

                                break;

                            case TxtFieldSummaryInfo txtFieldSummary:
                                // Text fields are added to the sub-report but do not on their own
                                // cause it to be attached to the master report.
                                eventReport.AddTextField(txtFieldSummary, this, _preTranslationStr);
                                break;
                        }
                    }


                    // The sub-report is attached only if an Events, EventsWithConsecutives or
                    // StaticTable chart was handled.
                    if (needToAddSubReport)
                    {
                        masterReport.AddSubReprtToMasterReport(eventReport);
                    }

                    // The signature is added to the sub-report after it has been attached, and a
                    // page break then ends this parameter.
                    if (needToAddManualTemplate)
                    {
                        needToAddPageBreak = true;
                        eventReport.AddTemplateForManualSignature();
                        masterReport.AddPageBreakToMasterReport();
                    }
                }
            }

            // Summary table
            if (complianceSummary.IsNeedTotalEventsTableSummary)
            {
                // This skips a second break when the last list entry already ended with one.
                if (!needToAddPageBreak)
                {
                    masterReport.AddPageBreakToMasterReport();
                }
                // The summary sub-report has no title. Its header caption falls back to "Event
                // Summary" when no translation is found.
                BelarusGOSTEventParamReport eventReport = (BelarusGOSTEventParamReport)this.BuildEventSubReport();
                string totalEventSummaryCaption = TranslateOrSetDefault(_preTranslationStr + "_EventSummary", "Event Summary");
                eventReport.AddComplianceParamHeader(totalEventSummaryCaption, null);
                // The table receives every gathered event along with MaxNumOfDetailsEvents and the
                // over-limit flag.
                eventReport.AddEventSummaryTable(allMasterEventsLst, clientUTCOffset, complianceSummary.MaxNumOfDetailsEvents, isMoreThanMaxEvents, _preTranslationStr, this);
                eventReport.AddTemplateForManualSignature();
                masterReport.AddSubReprtToMasterReport(eventReport);
            }
        }

        protected override string GetReportVersion()
        {
            // This literal matches the Version in the AddIn attribute below. They are separate
            // strings, so both must change together.
            return "1.0.0.18";
        }
    }


    /// <summary>
    /// The System.AddIn attribute and its QualificationData pairs describe this factory to the
    /// add-in host for discovery.
    /// </summary>
    [AddIn("ReportBelarusGOST", Version = "1.0.0.18")]
    [QualificationData("AddOnCode", "ReportBelarusGOST")]
    [QualificationData("IsLicenceRequired", "false")]
    [QualificationData("TaskGroup", "Report")]
    [QualificationData("TaskType", "Belarus ГОСТ 32144-2013")]
    [QualificationData("DisplayName", "Belarus ГОСТ 32144-2013 Report")]
    [QualificationData("RunInAnotherProcess", "true")]
    [QualificationData("AnotherProcessPlatform", "Host")]
    public class ExportBelarusGOSTTaskFactory : ITaskFactory
    {
        /// <summary>
        /// All four delegates stay null until Initialize runs; CreateInstance called before that
        /// passes nulls to the task.
        /// </summary>
        private Action<byte[], Action<byte[]>> _binaryAsyncRequest;
        private Action<string, Action<string>> _xmlAsyncRequest;
        private Func<byte[], byte[]> _binaryReques;
        private Func<string, string> _xmlRequest;
        /// <summary>
        /// This translation key prefix is given to every task the factory creates.
        /// </summary>
        private string _preTranslationStr = "FENROBEX.Tasks.ExportBelarusGOSTTask_ExportBelarusGOSTTask";

        public string TaskGroup
        {
            get { return "Report"; }
        }

        public string TaskType
        {
            // This value differs from the TaskType in the QualificationData attribute above.
            get { return "BelarusGOST"; }
        }

        public ITask CreateInstance(Guid taskID, string taskName)
        {
            // Each call creates a new task that shares the delegates stored by Initialize.
            return new ExportBelarusGOSTTask(_binaryAsyncRequest, _xmlAsyncRequest, _binaryReques, _xmlRequest, taskID, taskName, _preTranslationStr);
        }

        public string Status
        {
            get { throw new NotImplementedException(); }
        }

        public void Initialize(string configuration, Action<byte[], Action<byte[]>> binaryAsyncRequest, Action<string, Action<string>> xmlAsyncRequest, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            _binaryAsyncRequest = binaryAsyncRequest;
            _xmlAsyncRequest = xmlAsyncRequest;
            _binaryReques = binaryRequest;
            _xmlRequest = xmlRequest;
        }

        public string Request(string request)
        {
            throw new NotImplementedException();
        }

        public byte[] Request(byte[] request)
        {
            throw new NotImplementedException();
        }

        public bool IsLicenseRequired
        {
            get { return false; }
        }

        /// <summary>
        /// Dispose clears the stored delegates, so a CreateInstance call afterwards passes nulls to
        /// the new task.
        /// </summary>
        public void Dispose()
        {
            _binaryAsyncRequest = null;
            _xmlAsyncRequest = null;
            _binaryReques = null;
            _xmlRequest = null;
        }
    }
}
