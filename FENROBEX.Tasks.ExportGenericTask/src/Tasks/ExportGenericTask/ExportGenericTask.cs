/*
 * Supplies the "Generic" kind of BaseReportTask by overriding its hooks. It names the report and
 * its message resources, builds the master, statistic and event report objects, and forwards
 * statistic and event handling to shared base helpers. The base class decides when these hooks
 * run. This class keeps no state beyond what it passes to the base constructor. Every report
 * object it creates gets the same ControlStyleContainer styles and a side margin of 40.
 */
using System;
using System.AddIn;
using System.AddIn.Pipeline;
using System.Collections.Generic;
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.CommonReport;
using static FENROBEX.CommonReport.CustomStyles;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Results;
using TelroLor;
using DevExpress.XtraCharts;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Tasks.ReportTask;

namespace FENROBEX.Tasks.ExportGenericTask
{
    public class ExportGenericTask : BaseReportTask
    {
        public override string ReportName => "Generic";
        protected override string LocalAssemblyName { get { return LOCAL_ASSEMBLY_NAME; } }
        protected override string LocalDefaultLanguageResourcePathInAssembly { get { return LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH_IN_ASSEMBLY; } }
        /// <summary>
        /// These two constants are exposed through the two overrides above: the assembly name, and
        /// the resource path inside it for the default-language messages.
        /// </summary>
        private const String LOCAL_ASSEMBLY_NAME = "FENROBEX.Tasks.ExportGenericMessages.dll";
        private const string LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH_IN_ASSEMBLY = "FENROBEX.Tasks.ExportGenericMessages.Messages.FENROBEXGenericReport.xml";


        /// <summary>
        /// Passes the four host-request delegates, the task id and name, and the translation-key
        /// prefix to BaseReportTask unchanged; ExportGenericTaskFactory supplies them.
        /// </summary>
        public ExportGenericTask(Action<byte[], Action<byte[]>> binaryAsyncRequest, Action<string, Action<string>> xmlAsyncRequest,
            Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest, Guid taskID, string taskName, string preTranslationStr)
            : base(binaryAsyncRequest, xmlAsyncRequest, binaryRequest, xmlRequest, taskID, taskName, preTranslationStr)
        { }

        protected override MasterReportBase BuildMasterReport(bool reportInLandscape = false)
        {
            return new MasterReportBase(ControlStyleContainer.Values, 40, reportInLandscape);
        }

        protected override StatisticParamReportBase BuildStatisticSubReport()
        {
            return new GenericStatisticParamReport(ControlStyleContainer.Values, 40);
        }

        protected override EventParamReportBase BuildEventSubReport()
        {
            return new GenericEventParamReport(ControlStyleContainer.Values, 40);
        }

        protected override MasterReportBase AddVendorPicture(ComplianceSummary complianceSummaryAllTimeRangeMain, string taskDirectoryPath, string userImageURL, bool reportInLandscape = false)
        {
            // The fixed string "Generic" goes in as the second argument, and taskDirectoryPath is
            // not passed on.
            return HandleMasterPrmCommonVendorPicture(complianceSummaryAllTimeRangeMain, "Generic", userImageURL, reportInLandscape);
        }

        protected override StatisticParamReportBase HandleStatisticPrm(PQZTimeSpan clientUTCOffset, Guid componentPhysicalName, ComplianceSummary complianceSummaryAllTimeRangeMain, List<ComplianceSummary> complianceSummaryAllTimeRangeList, Dictionary<string, List<CompliancePrmChartInfo>> complianceParamNameToRegularPrmData, Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> resComplianceData, Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> complianceChapterAndStatisticChartToResData, FENROBEXResponse resComplianceScatterData, int complianceChapterNum)
        {
            // Forwards every argument unchanged, then appends the translation-key prefix held by
            // the base class and the flag true.
            return HandleStatisticPrmCommon(clientUTCOffset, componentPhysicalName, complianceSummaryAllTimeRangeMain, complianceSummaryAllTimeRangeList, complianceParamNameToRegularPrmData, resComplianceData, complianceChapterAndStatisticChartToResData, resComplianceScatterData, complianceChapterNum,_preTranslationStr, true);
        }

        protected override void HandleEventsPrms(Guid compGuid, ComplianceSummary complianceSummary, PQZTimeSpan clientUTCOffset, MasterReportBase masterReport, List<ComplianceBaseParamSummary> complianceEventParamSummaryList)
        {

            // Delegates to the base's generic event handler with the same arguments in the same
            // order.
            HandleEventPrmGeneric(compGuid,complianceSummary, clientUTCOffset, masterReport, complianceEventParamSummaryList);
        }

        protected override string GetReportVersion()
        {
            // Same literal as the AddIn attribute on ExportGenericTaskFactory and as
            // AddonVersion.Version.
            return "1.0.0.37";
        }

    }
}
