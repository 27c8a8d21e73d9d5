/*
 * ExportNRSTask adapts the shared BaseReportTask pipeline to NRS reports by overriding its hooks.
 * The constructor forwards the request delegates and task identity to the base, and the class adds
 * no state of its own that the shown methods use. The Build overrides create the master report and
 * the NRS statistic and event sub-reports from the same style values and side margin. The
 * vendor-picture, statistic and event hooks forward their arguments to common helpers on the base
 * class.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using FENROBEX.PowerQuality;
using FENROBEX.CommonReport;
using FENROBEX.Data.Measurements;
using DevExpress.XtraReports.UI;
using FENROBEX.Data.Configurations;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Translator;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using FENROBEX.Data.Events;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Tasks;
using FENROBEX.Tasks.ReportTask;
using FENROBEX.CommonTask;
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.AddOn.Views.Common;
using System.Security.Permissions;
using System.IO.Pipes;
using FENROBEX.Data.Configurations.Enums;
using TelroLor;
using FENROBEX.Data.RecordsContainer;

namespace FENROBEX.Tasks.ExportNRSTask
{
    /// <summary>
    /// NRS flavour of the report task. All work is delegated to BaseReportTask; this class only
    /// picks the sub-report types, the resources and the version.
    /// </summary>
    public class ExportNRSTask : BaseReportTask, ITask
    {
        private const string DEFAULT_BASE_MESSAGES_DIRECTORY = "Messages";
        private const string LOCAL_ASSEMBLY_NAME = "FENROBEX.Tasks.ExportNRSMessages.dll";
        /// <summary>
        /// The resource path has to match an embedded resource name in LOCAL_ASSEMBLY_NAME, or the
        /// default-language messages cannot be loaded.
        /// </summary>
        private const string LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH_IN_ASSEMBLY = "FENROBEX.Tasks.ExportNRSMessages.Messages.PQSNRS.xml";
        
        private ComplianceTypePrmsDesc _complianceTypePrmsDesc;

        /// <summary>
        /// The base class reads these two overrides to find the assembly and the embedded resource
        /// that hold the default-language messages, so both constants must name the same assembly.
        /// </summary>
        protected override string LocalAssemblyName { get { return LOCAL_ASSEMBLY_NAME; } }
        protected override string LocalDefaultLanguageResourcePathInAssembly { get { return LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH_IN_ASSEMBLY; } }

        /// <summary>
        /// The two async delegates take a callback for the reply, while the two sync ones return it
        /// directly; all of them, plus the id, name and prefix, go to the base unchanged.
        /// </summary>
        public ExportNRSTask(Action<byte[], Action<byte[]>> binaryAsyncRequest, Action<string, Action<string>> xmlAsyncRequest, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest, Guid taskID, string taskName, string preTranslationStr)
            : base(binaryAsyncRequest, xmlAsyncRequest, binaryRequest, xmlRequest, taskID, taskName, preTranslationStr)
        {
        }

        /// <summary>
        /// Used as the report's name in BaseReportTask.
        /// </summary>
        public override string ReportName { get { return "NRS"; } }
        protected override MasterReportBase BuildMasterReport(bool reportInLandscape = false)
        {
            // The side margin of 40 is passed the same way to the master report and to both
            // sub-reports, so their page widths match.
            return new MasterReportBase(CustomStyles.ControlStyleContainer.Values, 40, reportInLandscape);
        }

        protected override StatisticParamReportBase BuildStatisticSubReport()
        {
            // The statistic sub-report type comes from the ReportTask namespace, so it is
            // qualified here, while the event sub-report below is the NRS class in this namespace.
            return new ReportTask.StatisticParamReportNRS(CustomStyles.ControlStyleContainer.Values, 40);
        }

        protected override FENROBEX.CommonReport.EventParamReportBase BuildEventSubReport()
        {
            // EventParamReportNRS adds its tables at DetailBandPostionY, which is why it needs the
            // same 40 margin as the master report to get a matching page width.
            return new EventParamReportNRS(CustomStyles.ControlStyleContainer.Values, 40);
        }

        protected override MasterReportBase AddVendorPicture(ComplianceSummary complianceSummaryAllTimeRangeMain, string taskDirectoryPath, string userImageURL, bool reportInLandscape = false)
        {
            // The picture handling is the common one, with the landscape flag passed through so
            // the returned master report matches the requested orientation.
            return HandleMasterPrmCommonVendorPicture(complianceSummaryAllTimeRangeMain, taskDirectoryPath, userImageURL, reportInLandscape);
        }

        protected override StatisticParamReportBase HandleStatisticPrm(PQZTimeSpan clientUTCOffset, Guid componentPhysicalName,
            ComplianceSummary complianceSummaryAllTimeRangeMain, List<ComplianceSummary> complianceSummaryAllTimeRangeList, Dictionary<string, List<CompliancePrmChartInfo>> complianceParamNameToRegularPrmData,
            Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> complianceChapterAndChartToResData, Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> complianceChapterAndStatisticChartToResData, FENROBEXResponse resComplianceScatterData, int complianceChapterNum)
        {
            // All caller arguments pass through in order, followed by the stored translation
            // prefix and a final true flag that only this override supplies.
            return HandleStatisticPrmCommon(clientUTCOffset, componentPhysicalName, complianceSummaryAllTimeRangeMain, complianceSummaryAllTimeRangeList, complianceParamNameToRegularPrmData, complianceChapterAndChartToResData, complianceChapterAndStatisticChartToResData, 
                resComplianceScatterData, complianceChapterNum, _preTranslationStr, true);
        }

        protected override void HandleEventsPrms(Guid compGuid, ComplianceSummary complianceSummary, PQZTimeSpan clientUTCOffset, CommonReport.MasterReportBase masterReport, List<ComplianceBaseParamSummary> complianceEventParamSummaryList
            )
        {
            // The event hook adds nothing and forwards its arguments unchanged to the generic
            // handler.
            HandleEventPrmGeneric(compGuid, complianceSummary, clientUTCOffset, masterReport, complianceEventParamSummaryList);
        }

        /// <summary>
        /// Keep this in step with the AddIn attribute in ExportTaskFactory and with AddonVersion.
        /// </summary>
        protected override string GetReportVersion()
        {
            // The version is a fixed literal, so any change to the NRS output has to be matched by
            // a manual edit here.
            return "1.0.0.61";
        }
    }
}
