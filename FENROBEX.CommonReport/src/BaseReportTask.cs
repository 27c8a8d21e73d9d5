/*
 * An abstract base for report tasks: the constructor stores the binary and XML request delegates
 * (async and blocking), the task id and name, and creates the task state with its change-event
 * args. RunAsync hands Run to a background task so the caller returns at once. Subclasses supply
 * the sub-reports, master report, vendor picture, statistic and event parameter handling and
 * report version through the abstract members. The constants fix number formatting, graph density,
 * page margins and progress weights.
 */
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.AddOn.Views.Tasks.Events;
using FENROBEX.CommonReport.Output;
using FENROBEX.CommonTask;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.Tasks;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENROBEX.CommonReport
{
    public abstract partial class BaseReportTask : BaseTask, ITask, IDisposable
    {
        /// <summary>
        /// Standard .NET fixed-point format with three decimals, so 1.23456 formats as "1.235".
        /// </summary>
        protected const string DIGITS_AFTER_POINT_LIMIT = "F3";
        protected const int MAX_NUM_OF_POINTS_TO_REQUEST = 100000;
        protected const UInt32 NUMERIC_PERCISION = 3;
        protected const UInt32 PERCENTAGE_PERCISION = 2;

        protected const int NUMBER_OF_POINTS_IN_GRAPH = 400;
        protected const string VALUE_COLUMN_HEADER_NAME = "Value";
        protected const string ARGUMENT_COLUMN_HEADER_NAME = "Argument";
        protected const int REPORT_SIDE_MARGIN = 40;

        /// <summary>
        /// These five progress weights sum to 100 (50 + 10 + 5 + 25 + 10).
        /// </summary>
        protected const double CALC_COMPLIANCE_PERCENT =50;
        protected const double DATA_REQUEST_PERCENT = 10;
        protected const double CONFIGURATION_REQUEST_PERCENT = 5;
        protected const double BUILD_REPORT_PERCENT = 25;
        protected const double EXPORT_TO_PDF_PERCENT = 10;
        protected const int PROGRESS_BEFORE_START = 5;
        public const string PERCENTAGE_SYMBOL = "%";
        protected const string TASK_GROUP = "Report";

        protected const long MIN_ALLOWED_PQZ_TIME_SPAN_TICKS_EVENT_MARGIN = 500000000;

        protected const string DEFAULT_FONT_FAMILTY = "Times New Roman";
        /// <summary>
        /// Static, so one font choice is shared by every report task in the process rather than
        /// held per instance.
        /// </summary>
        public static String SelectedFontType { get; set; }
        public abstract String ReportName { get; }
        public const String GENERAL_FONT_TYPE = "Arial Unicode MS";

        protected PQReportTaskState _taskState;
        /// <summary>
        /// Built from _taskState, so the constructor must create the state before these args.
        /// </summary>
        private TaskStateChangendArgs _taskStateChangeEventArgs;
        protected List<PQReportOutput> _outputs;

        protected FENROBEX.PowerQuality.ComplianceTypePrmsDesc _complianceTypePrmsDesc;
        protected FilePerComponentSettingEnum _filePerComponentSetting;
        protected float _networkNominal;
        protected string _preTranslationStr;
        /// <summary>
        /// Holds the characters Windows forbids in file names; readonly, so the list is set only in
        /// the constructor.
        /// </summary>
        protected readonly List<Char> _specialCharNotAllowed;

        /// <summary>
        /// Starts false in the constructor.
        /// </summary>
        protected bool _stopTask;
        protected ConfigurationParameterAndValueContainer _confAndValContainer;
        protected string _defaultFolderPath;

        public BaseReportTask(Action<byte[], Action<byte[]>> binaryAsyncRequest, Action<String, Action<String>> xmlAsyncRequest, Func<byte[], byte[]> binaryRequest,
                                Func<String, String> xmlRequest, Guid taskID, String taskName, string preTranslationStr)
        {
            this._binaryAsyncRequest = binaryAsyncRequest;
            this._xmlAsyncRequest = xmlAsyncRequest;
            this._binaryRequest = binaryRequest;
            this._xmlRequest = xmlRequest;

            this._taskId = taskID;
            this._taskName = taskName;

            // Must come before the event args on the next line, which take this state object.
            this._taskState = new PQReportTaskState(taskID, taskName);
            this._taskStateChangeEventArgs = new TaskStateChangendArgs(this._taskState);

            this._outputs = new List<PQReportOutput>();
            this._stopTask = false;
            this._preTranslationStr = preTranslationStr;
            this._specialCharNotAllowed = new List<char>() { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };
        }

        public void RunAsync(String xmlConfiguration)
        {
            // LongRunning hints the scheduler to give Run a dedicated thread instead of a pool
            // thread; the returned Task is not kept, so RunAsync returns as soon as the work is
            // queued and callers cannot await it.
            Task.Factory.StartNew(() => this.Run(xmlConfiguration), TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Each subclass builds its own statistic and event sub-report layouts.
        /// </summary>
        protected abstract StatisticParamReportBase BuildStatisticSubReport();
        protected abstract EventParamReportBase BuildEventSubReport();
        /// <summary>
        /// The landscape flag defaults to false, so callers that omit it get a portrait master
        /// report.
        /// </summary>
        protected abstract MasterReportBase BuildMasterReport(bool reportInLandscape = false);
        protected abstract MasterReportBase AddVendorPicture(ComplianceSummary complianceSummaryAllTimeRangeMain, string taskDirectoryPathuser, string ImageURL, bool reportInLandscape = false);
        protected abstract StatisticParamReportBase HandleStatisticPrm(
              PQZTimeSpan clientUTCOffset, Guid componentPhysicalName, ComplianceSummary complianceSummaryAllTimeRangeMain,
              List<ComplianceSummary> complianceSummaryAllTimeRangeList, Dictionary<String, List<CompliancePrmChartInfo>> complianceParamNameToPrmData,
              Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> resComplianceData, Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> complianceChapterAndStatisticChartToResData,
              FENROBEXResponse resComplianceScatterData, int complianceChapterNum);
        /// <summary>
        /// Gets the master report and the event parameter summaries for one component.
        /// </summary>
        protected abstract void HandleEventsPrms(Guid compGuid, ComplianceSummary complianceSummary, PQZTimeSpan clientUTCOffset,
                                                 MasterReportBase masterReportBase, List<ComplianceBaseParamSummary> complianceEventParamSummaryList);

        protected abstract String GetReportVersion();
    }
}
