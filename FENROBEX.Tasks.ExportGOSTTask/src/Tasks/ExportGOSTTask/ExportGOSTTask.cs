/*
 * Plugs a GOST 32144-2013 compliance report into a host add-in system. A factory, found through
 * its AddIn and QualificationData attributes, keeps the four request delegates given to
 * Initialize. It passes them, with a fixed translation prefix, to each ExportGOSTTask it creates.
 * The task supplies the GOST-specific parts of a base report task: master, statistic and event
 * subreport builders, three front pages separated by page breaks, and the layout of event
 * parameter sections. Event data is collected across all event parameters and feeds an optional
 * closing summary table. Translation keys are built as prefix + "_" + code, and the second
 * argument of TranslateOrSetDefault is the fallback text.
 */
using DevExpress.XtraReports.UI;
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.CommonReport;
using static FENROBEX.CommonReport.CustomStyles;
using FENROBEX.CommonTask;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.Tasks.ExportGOSTTask;
using TelroLor;
using System;
using System.AddIn;
using System.AddIn.Pipeline;
using System.Collections.Generic;
using System.Data;

namespace FENROBEX.Tasks.ExportGOSTTask
{
    /// <summary>
    /// Report task that overrides the base task's hooks so every page and subreport is built from
    /// the GOST report classes, each created with ControlStyleContainer.Values and the number 40.
    /// </summary>
    public class ExportGOSTTask : BaseReportTask, ITask, IDisposable
    {
        #region Members

        private const string DEFAULT_BASE_MESSAGES_DIRECTORY = @"Messages";

        #region Resources

        /// <summary>
        /// Name of the assembly holding this report's message resources, returned through
        /// LocalAssemblyName below.
        /// </summary>
        private const string LOCAL_ASSEMBLY_NAME = "FENROBEX.Tasks.ExportGOSTMessages.dll";

        /// <summary>
        /// Embedded resource path of the default-language messages file inside that assembly,
        /// returned through LocalDefaultLanguageResourcePathInAssembly.
        /// </summary>
        private const string LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH_IN_ASSEMBLY = @"FENROBEX.Tasks.ExportGOSTMessages.Messages.PQSGOST.xml";

        protected override string LocalAssemblyName
        {
            get
            {
                return LOCAL_ASSEMBLY_NAME;
            }
        }

        protected override string LocalDefaultLanguageResourcePathInAssembly
        {
            get
            {
                return LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH_IN_ASSEMBLY;
            }
        }

        #endregion


        #endregion Members

        #region Constructors

        /// <summary>
        /// Adds no state of its own and passes everything to the base. preTranslationStr becomes
        /// _preTranslationStr, the prefix for every translation key this class looks up.
        /// </summary>
        public ExportGOSTTask(Action<byte[], Action<byte[]>> binaryAsyncRequest, Action<string, Action<string>> xmlAsyncRequest,
            Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest, Guid taskID, string taskName, string preTranslationStr)
            : base(binaryAsyncRequest, xmlAsyncRequest, binaryRequest, xmlRequest, taskID, taskName, preTranslationStr)
        {
        }

        #endregion Constructors
        #region Properties
        public override string ReportName
        {
            get
            {
                return "ГОСТ";
            }
        }
        #endregion Properties

        #region Methods

        /// <summary>
        /// Builds the opening part of the report. It starts from the vendor-picture master report
        /// and may add a compliance footer. It then appends three GOST subpages in order (first
        /// page, second page, third page), inserting a page break before the second and third and
        /// another after the third.
        /// </summary>
        protected override MasterReportBase HandleMasterReport(PQZTimeSpan clientUTCOffset, string complianceTypeStr, string[] confVals, ComplianceParametersSelection complianceParametersSelection, 
            ComplianceSummary complianceSummaryAllTimeRangeMain, string componentVirualName, string feederName, string componentUnitType, string reportImagePath)
        {
            // The master report returned here is the object that every later call in this method
            // appends to, and that the method returns.
            MasterReportBase masterReportBase = AddVendorPicture(complianceSummaryAllTimeRangeMain, complianceTypeStr, reportImagePath);

            // Read once and passed only to the second page.
            string currentReportVersion = GetReportVersion();

            //GOST32144 HP291 REQ 8.7.33
            if (!complianceSummaryAllTimeRangeMain.AdditionalReportInfo.IsOmitReportFooter)
            {
                // Runs only when the summary's AdditionalReportInfo does not ask to omit the
                // footer. The flag is checked on the all-time-range summary, not per page.
                masterReportBase.AddCompliancePageInfo(complianceSummaryAllTimeRangeMain.ComplianceName, complianceSummaryAllTimeRangeMain.AdditionalReportInfo.FooterTag, confVals, _preTranslationStr, this);
            }

            // A new GOSTMasterReport is created for each page, so every page is attached to the
            // master as its own subreport rather than sharing one object.
            GOSTMasterReport gostFirstMasterReport = new GOSTMasterReport(ControlStyleContainer.Values, 40);
            gostFirstMasterReport.AddFirstPage();
            masterReportBase.AddSubReprtToMasterReport(gostFirstMasterReport);

            //page 1 cover
            masterReportBase.AddPageBreakToMasterReport();
            gostFirstMasterReport = new GOSTMasterReport(ControlStyleContainer.Values, 40);
            // The second page receives the time-zone offset, component and feeder names, unit
            // type, report version, the literal "F3" and the translation prefix.
            gostFirstMasterReport.AddSecondPage(complianceSummaryAllTimeRangeMain, clientUTCOffset, componentVirualName, feederName, componentUnitType, currentReportVersion, "F3", _preTranslationStr, this);
            masterReportBase.AddSubReprtToMasterReport(gostFirstMasterReport);

            //page 2 prmeters
            masterReportBase.AddPageBreakToMasterReport();

            gostFirstMasterReport = new GOSTMasterReport(ControlStyleContainer.Values, 40);
            // The third page receives the parameter selection along with the summary.
            gostFirstMasterReport.AddThirdPage(complianceSummaryAllTimeRangeMain, complianceParametersSelection, _preTranslationStr, this);
            masterReportBase.AddSubReprtToMasterReport(gostFirstMasterReport);

            // Trailing break, so whatever is appended to the master after this method returns
            // begins on a new page.
            masterReportBase.AddPageBreakToMasterReport();

            return masterReportBase;
        }

        /// <summary>
        /// Landscape orientation is passed only to the master report. The statistic and event
        /// builders below have no orientation argument.
        /// </summary>
        protected override MasterReportBase BuildMasterReport(bool reportInLandscape = false)
        {
            return new GOSTMasterReport(ControlStyleContainer.Values, 40, reportInLandscape);
        }

        protected override StatisticParamReportBase BuildStatisticSubReport()
        {
            return new GOSTStatisticParamReport(ControlStyleContainer.Values, 40);
        }

        protected override EventParamReportBase BuildEventSubReport()
        {
            return new GOSTEventParamReport(ControlStyleContainer.Values, 40);
        }

        /// <summary>
        /// Delegates to the base class's common vendor-picture handling without changing any
        /// argument.
        /// </summary>
        protected override MasterReportBase AddVendorPicture(ComplianceSummary complianceSummaryAllTimeRangeMain, string taskDirectoryPath, string userImageURL, bool reportInLandscape = false)
        {
            return HandleMasterPrmCommonVendorPicture(complianceSummaryAllTimeRangeMain, taskDirectoryPath, userImageURL, reportInLandscape);
        }

        /// <summary>
        /// Forwards every argument unchanged to HandleStatisticPrmCommon, adding _preTranslationStr
        /// and the true flag.
        /// </summary>
        protected override StatisticParamReportBase HandleStatisticPrm(PQZTimeSpan clientUTCOffset, Guid componentPhysicalName, ComplianceSummary complianceSummaryAllTimeRangeMain,
            List<ComplianceSummary> complianceSummaryAllTimeRangeList, Dictionary<string, List<CompliancePrmChartInfo>> complianceParamNameToRegularPrmData, Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> resComplianceData, Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> complianceChapterAndStatisticChartToResData, FENROBEXResponse resComplianceScatterData, int complianceChapterNum)
        {
            //for GOST report - no blank line after param header
            return HandleStatisticPrmCommon(clientUTCOffset, componentPhysicalName, complianceSummaryAllTimeRangeMain, complianceSummaryAllTimeRangeList, complianceParamNameToRegularPrmData,
                resComplianceData, complianceChapterAndStatisticChartToResData, resComplianceScatterData, complianceChapterNum, _preTranslationStr, true);
        }


        /// <summary>
        /// Lays out the event parameters. Summaries that are not event summaries, or whose result
        /// type is outside the six event kinds tested below, are skipped. For each remaining
        /// parameter a header may be created, and its chart entries are then handled in list order.
        /// A final summary table is appended when the compliance summary asks for one.
        /// </summary>
        protected override void HandleEventsPrms(Guid compGuid, ComplianceSummary complianceSummary, PQZTimeSpan clientUTCOffset, MasterReportBase masterReport, List<ComplianceBaseParamSummary> complianceEventParamSummaryList)
        {
            // Accumulates event data across all parameters. AddTable receives it by ref and the
            // LocalizationEventsChart branch appends to it. It is read only by the closing summary
            // table.
            List<EventsData> eventDataList = new List<EventsData>();
            // Once any Table or LocalizationEventsChart parameter reports too many events, this
            // stays true for the rest of the loop and is passed to the summary table.
            bool isExceedingLineNum = false;
            GOSTEventParamReport eventReport;
            foreach (ComplianceBaseParamSummary complianceEventParamSummary in complianceEventParamSummaryList)
            {
                if (complianceEventParamSummary is ComplianceEventParamSummary)
                {
                    ComplianceEventParamSummary eventParamSummary = complianceEventParamSummary as ComplianceEventParamSummary;

                    if (eventParamSummary.ComplianceResultType == ComplianceResultEnum.Events || eventParamSummary.ComplianceResultType == ComplianceResultEnum.Events_Events
                        ||  eventParamSummary.ComplianceResultType == ComplianceResultEnum.Events_PostAnalysis || eventParamSummary.ComplianceResultType == ComplianceResultEnum.Events_Statistics
                        || eventParamSummary.ComplianceResultType == ComplianceResultEnum.LocalizationEvents_Events || eventParamSummary.ComplianceResultType == ComplianceResultEnum.Events_ResultCalculation)
                    {

                        // Reset for each parameter so a subreport built for an earlier parameter
                        // is never added to by a later one.
                        eventReport = null;
                        //if CES chart add param name header. no more needed
                        if (eventParamSummary.ChartSummaryList.Count > 0)
                        {
                            var chartSumm = eventParamSummary.ChartSummaryList[0];
                            if (chartSumm is ChartSummaryInfo || chartSumm is TxtFieldSummaryInfo)
                            {
                                // inf is null when the first entry is a TxtFieldSummaryInfo, and
                                // such a list always gets a header. For example, a list holding
                                // only one LocalizationEventsChart gets no subreport, while
                                // [LocalizationEventsChart, Table] has Count 2 and does get one.
                                var inf = chartSumm as ChartSummaryInfo;
                                //statistics: for ces we have 7: ces chart, statistcis value %<100, %= 100, table && two charts
                                if (inf == null || eventParamSummary.ChartSummaryList.Count > 1 || inf.ChartType != ChartTypeEnum.LocalizationEventsChart)
                                {
                                    eventReport = BuildEventSubReport() as GOSTEventParamReport;
                                    // Looks up the parameter name under prefix + "_" + ParamCode
                                    // and falls back to ParamDisplayName.
                                    string paramName = TranslateOrSetDefault(_preTranslationStr + "_" + eventParamSummary.ParamCode, eventParamSummary.ParamDisplayName);
                                    string prmDesc = GetPrmDesc(_preTranslationStr, eventParamSummary, _networkNominal);
                                    eventReport.AddComplianceParamHeader(paramName, prmDesc);
                                }
                            }                           
                        }

                        for (int i = 0; i < eventParamSummary.ChartSummaryList.Count; i++)
                        {
                            var chartSumm = eventParamSummary.ChartSummaryList[i];
                            if (chartSumm is ChartSummaryInfo)
                            {
                                ChartSummaryInfo chartSummaryInfo = chartSumm as ChartSummaryInfo;
                                // The subreport is attached to the master as soon as its table is
                                // added. Entries that come later in the same list still write into
                                // the same subreport object.
                                if (chartSummaryInfo.ChartType == ChartTypeEnum.Table) // Event Summary Table
                                {
                                    if (eventParamSummary.IsEventCountAboveLimit)
                                    {
                                        isExceedingLineNum = true;
                                    }

                                    eventReport.AddTable(eventParamSummary.EventRulesSummaryList, ref eventDataList, _preTranslationStr, this);

                                    masterReport.AddSubReprtToMasterReport(eventReport);
                                }
                                else if (chartSummaryInfo.ChartType == ChartTypeEnum.InvisibleTable) // timerange Event Summary Table
                                {
                                    // Time-range variant. The total-events table is added only
                                    // when the compliance summary requests it, and a page break
                                    // follows the attached subreport.
                                    eventReport.AddTimeRangeTable(eventParamSummary.EventRulesSummaryList, clientUTCOffset, eventParamSummary, _preTranslationStr, this);
                                    if (complianceSummary.IsNeedTotalEventsTableSummary)
                                    {
                                        eventReport.AddTimeRangeEventSummaryTable(eventParamSummary, eventParamSummary.EventRulesSummaryList,
                                           complianceSummary.MaxNumOfDetailsEvents, clientUTCOffset, _preTranslationStr, this);
                                    }
                                    masterReport.AddSubReprtToMasterReport(eventReport);
                                    masterReport.AddPageBreakToMasterReport();

                                }
                                else if (chartSummaryInfo.ChartType == ChartTypeEnum.StaticTable) // statistcis run
                                {
                                    // Stays null when the chart has no title code, so the static
                                    // table is added without a translated header.
                                    string chartHdr = null;
                                    if (!string.IsNullOrEmpty(chartSummaryInfo.ChartTitleCode))
                                    {
                                        chartHdr = TranslateOrSetDefault(_preTranslationStr + "_" + chartSummaryInfo.ChartTitleCode, chartSummaryInfo.ChartTitleCode);
                                    }
                                    DataTable staticTable = chartSummaryInfo.StaticTable;
                                    eventReport.AddStaticTable(staticTable, chartSummaryInfo.StaticTableHeader, chartHdr, _preTranslationStr, this);
                                }
                                else if (chartSummaryInfo.ChartType == ChartTypeEnum.LocalizationEventsChart)
                                {
                                    // Adds nothing to a subreport. It only records the over-limit
                                    // flag and copies every rule's event data into the shared list
                                    // for the closing summary.
                                    if (eventParamSummary.IsEventCountAboveLimit)
                                    {
                                        isExceedingLineNum = true;
                                    }

                                    foreach (EventBaseSummary eventBaseSummary in eventParamSummary.EventRulesSummaryList)
                                    {
                                        eventDataList.AddRange(eventBaseSummary.EventDataList);
                                    }
                                }
                            }
                            else if (chartSumm is TxtFieldSummaryInfo)
                            {
                                TxtFieldSummaryInfo textFieldSummaryInfo = chartSumm as TxtFieldSummaryInfo;
                                // Text fields go into the current parameter's subreport at their
                                // place in the chart list.
                                eventReport.AddTextField(textFieldSummaryInfo, this, _preTranslationStr);
                            }
                        }
                    }
                }
            }

            // The closing table gets its own subreport and a header translated from the
            // "EventSummary" key. It is built from the events gathered from every parameter,
            // capped by MaxNumOfDetailsEvents.
            if (complianceSummary.IsNeedTotalEventsTableSummary) //summary table aggregare on events list
            {
                eventReport = BuildEventSubReport() as GOSTEventParamReport;
                string paramName = TranslateOrSetDefault(_preTranslationStr + "_" + "EventSummary", "Event Summary");
                eventReport.AddComplianceParamHeader(paramName, null);
                eventReport.AddEventSummaryTable(eventDataList, clientUTCOffset, complianceSummary.MaxNumOfDetailsEvents, isExceedingLineNum, _preTranslationStr, this);

                masterReport.AddSubReprtToMasterReport(eventReport);
            }

        }

        protected override string GetReportVersion()
        {
            // A separate literal from the Version in the factory's AddIn attribute, so changing
            // one does not change the other.
            return "1.0.0.49";
        }

        #endregion
    }


    /// <summary>
    /// These attributes describe the add-in to the host. Besides the name and version, they mark it
    /// as a Report task needing no licence that runs in another process on the Host platform.
    /// </summary>
    [AddIn("ReportGOST", Version = "1.0.0.49")]
    [QualificationData("AddOnCode", "ReportGOST")]
    [QualificationData("IsLicenceRequired", "false")]
    [QualificationData("TaskGroup", "Report")]
    [QualificationData("TaskType", "ГОСТ 32144-2013")]
    [QualificationData("DisplayName", "ГОСТ 32144-2013 Report")]
    [QualificationData("RunInAnotherProcess", "true")]
    [QualificationData("AnotherProcessPlatform", "Host")]
    public class ExportGOSTTaskFactory : ITaskFactory
    {
        #region Members
        /// <summary>
        /// Delegates stored by Initialize and handed unchanged to every task CreateInstance makes.
        /// They are null until Initialize runs and again after Dispose.
        /// </summary>
        private Action<byte[], Action<byte[]>> _binaryAsyncRequest;
        private Action<string, Action<string>> _xmlAsyncRequest;
        private Func<byte[], byte[]> _binaryReques;
        private Func<string, string> _xmlRequest;

        /// <summary>
        /// Fixed to "Report", the same group named in the TaskGroup qualification attribute.
        /// </summary>
        public string TaskGroup
        {
            get
            {
                return "Report";
            }
        }

        /// <summary>
        /// Returns "GOST", which differs from the longer TaskType text in the qualification
        /// attribute.
        /// </summary>
        public string TaskType
        {
            get
            {
                return "GOST";
            }
        }
        #endregion Members

        #region Constructors

        public ExportGOSTTaskFactory()
        {
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Each call returns a new task that gets the currently stored delegates and the fixed
        /// translation prefix. A call before Initialize or after Dispose passes null delegates.
        /// </summary>
        public ITask CreateInstance(Guid taskID, string taskName)
        {
            return new ExportGOSTTask(_binaryAsyncRequest, _xmlAsyncRequest, _binaryReques, _xmlRequest, taskID, taskName, _preTranslationStr);
        }

        public string Status
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// The configuration string is ignored. Only the four delegates are kept, and a later call
        /// replaces them.
        /// </summary>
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
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Clears the stored delegates, so tasks created afterwards get nulls. Tasks created
        /// earlier already received their delegates through the constructor.
        /// </summary>
        public void Dispose()
        {
            _binaryAsyncRequest = null;
            _xmlAsyncRequest = null;
            _binaryReques = null;
            _xmlRequest = null;
        }

        #endregion Methods

        #region Location Utils
        /// <summary>
        /// Translation prefix given to every task this factory creates. The task joins it to codes
        /// with "_" to form resource keys.
        /// </summary>
        private string _preTranslationStr = "FENROBEX.Tasks.ExportGOSTTask_ExportGOSTTask";
        #endregion Location Utils
    }


}
