/*
 * Plugs an EN50160 compliance report into the host's add-in pipeline. The host calls Initialize on
 * ExportEN50160TaskFactory to hand over four request delegates. CreateInstance then passes those
 * delegates, the task ID, the task name and a fixed translation prefix into a new
 * ExportEN50160Task. The task overrides hooks of BaseReportTask: it names the message assembly and
 * resource, and builds master, statistic and event reports with one style set and side margin.
 * Event handling walks the parameter summaries once, adding a sub-report per event table and
 * collecting events into one shared list that feeds a closing summary table.
 */
using System;
using System.Collections.Generic;
using System.AddIn;
using System.AddIn.Pipeline;
using FENROBEX.AddOn.Views.Common;
using FENROBEX.CommonReport;
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using TelroLor;
using DevExpress.XtraReports.UI;
using static FENROBEX.CommonReport.CustomStyles;
using FENROBEX.PowerQuality.Rules;
using System.Security.Cryptography;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.AddOn.Views.Version;
using FENROBEX.Data.Common.Enums;

namespace FENROBEX.Tasks.ExportEN50160Task
{
	/// <summary>
	/// The qualification values repeat what the factory's TaskGroup, TaskType and IsLicenseRequired
	/// properties return, as separate literals, so changing one side leaves the other as it was.
	/// The Version here is the same literal that AddonVersion and GetReportVersion return.
	/// </summary>
	[AddIn("ReportEN50160", Version = "1.0.0.62")]
	[QualificationData("AddOnCode", "ReportEN50160")]
	[QualificationData("IsLicenceRequired", "false")]
	[QualificationData("TaskGroup", "Report")]
	[QualificationData("TaskType", "EN50160")]
	[QualificationData("DisplayName", "EN50160 Report")]
	[QualificationData("RunInAnotherProcess", "true")]
	[QualificationData("AnotherProcessPlatform", "Host")]
	public class ExportEN50160TaskFactory : ITaskFactory
	{
		#region Private Fields

		/// <summary>
		/// Host delegates that Initialize stores and CreateInstance hands unchanged to every task
		/// it builds. Before Initialize runs, and again after Dispose, they are null, so a task
		/// created then receives nulls.
		/// </summary>
		private System.Action<byte[], System.Action<byte[]>> _binaryAsyncRequest;
		private System.Action<string, System.Action<string>> _xmlAsyncRequest;
		private System.Func<byte[], byte[]> _binaryReques;
		private System.Func<string, string> _xmlRequest;

		/// <summary>
		/// Prefix for translation keys, passed to each task's base constructor. Keys are this
		/// prefix, an underscore and a code, as in
		/// FENROBEX.Tasks.ExportEN50160Task_ExportEN50160Task_EventSummary.
		/// </summary>
		private string _preTranslationStr = "FENROBEX.Tasks.ExportEN50160Task_ExportEN50160Task";
		#endregion
		#region ITaskFactory Members

		public string TaskGroup
		{
			get { return "Report"; }
		}

		public string TaskType
		{
			get { return "EN50160"; }
		}

		/// <summary>
		/// Each call builds a new task that shares the same delegates and prefix, so Initialize has
		/// to run before the first call.
		/// </summary>
		public ITask CreateInstance(Guid taskID, string taskName)
		{
			return new ExportEN50160Task(_binaryAsyncRequest, _xmlAsyncRequest, _binaryReques, _xmlRequest, taskID, taskName, _preTranslationStr);
		}

		public string Status
		{
			get { throw new NotImplementedException(); }
		}

		/// <summary>
		/// Only stores the four delegates; the configuration string is not read here.
		/// </summary>
		public void Initialize(string configuration, 
							   Action<byte[], System.Action<byte[]>> binaryAsyncRequest, 
							   Action<string, System.Action<string>> xmlAsyncRequest, 
							   Func<byte[], byte[]> binaryRequest, 
							   Func<string, string> xmlRequest)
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
		/// Clears the stored delegates, so any later CreateInstance call passes nulls to the new
		/// task.
		/// </summary>
		public void Dispose()
		{
			_binaryAsyncRequest = null;
			_xmlAsyncRequest = null;
			_binaryReques = null;
			_xmlRequest = null;
		}
		#endregion
	}
	/// <summary>
	/// Supplies the EN50160-specific pieces that BaseReportTask asks for through overrides: message
	/// assembly and resource names, the sub-report builders, and the layout of the header, page
	/// info and event sections.
	/// </summary>
	public class ExportEN50160Task : BaseReportTask, ITask
	{
		#region Private Fields

		private const string DEFAULT_BASE_MESSAGES_DIRECTORY = "Messages";//the messages directory
		private const string LOCAL_ASSEMBLY_NAME = "FENROBEX.Tasks.ExportEN50160Messages.dll";
		private const string LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH_IN_ASSEMBLY = "FENROBEX.Tasks.ExportEN50160Messages.Messages.PQSEN50160.xml";


		#endregion

		#region Public Operations

		public ExportEN50160Task(System.Action<byte[], System.Action<byte[]>> binaryAsyncRequest,
														System.Action<string, System.Action<string>> xmlAsyncRequest,
														System.Func<byte[], byte[]> binaryRequest,
														System.Func<string, string> xmlRequest,
														Guid taskID,
														string taskName,
														string preTranslationStr)
														: base(binaryAsyncRequest, xmlAsyncRequest, binaryRequest, xmlRequest, taskID, taskName, preTranslationStr)
		{

		}
		/// <summary>
		/// These two overrides expose the assembly-name and resource-path constants above to
		/// BaseReportTask.
		/// </summary>
		protected override string LocalAssemblyName => LOCAL_ASSEMBLY_NAME;

		protected override string LocalDefaultLanguageResourcePathInAssembly => LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH_IN_ASSEMBLY;

		/// <summary>
		/// All three builders pass the same style values and a side margin of 40, so the master
		/// report and both sub-report types share styling and margin.
		/// </summary>
		protected override MasterReportBase BuildMasterReport(bool reportInLandscape = false)
		{
			return new MasterReportBase(ControlStyleContainer.Values, 40, reportInLandscape);
		}

		protected override StatisticParamReportBase BuildStatisticSubReport()
		{
			return new ReportTask.EN50160StatisticParamReport(ControlStyleContainer.Values, 40);
		}

		protected override EventParamReportBase BuildEventSubReport()
		{
			return new EN50160EventParamReport(ControlStyleContainer.Values, 40);
		}

		protected override MasterReportBase AddVendorPicture(ComplianceSummary complianceSummaryAllTimeRangeMain, string taskDirectoryPath, string userImageURL,  bool reportInLandscape = false)
		{
			return HandleMasterPrmCommonVendorPicture(complianceSummaryAllTimeRangeMain, taskDirectoryPath, userImageURL, reportInLandscape);
		}

		/// <summary>
		/// Delegates to the shared handler and adds this task's translation prefix and a fixed true
		/// flag.
		/// </summary>
		protected override StatisticParamReportBase HandleStatisticPrm(PQZTimeSpan clientUTCOffset,
																	   Guid componentPhysicalName,
																	   ComplianceSummary complianceSummaryAllTimeRangeMain,
																	   List<ComplianceSummary> complianceSummaryAllTimeRangeList,
																	   Dictionary<string, List<CompliancePrmChartInfo>> complianceParamNameToRegularPrmData,
																	   Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> resComplianceData,
																	   Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> complianceChapterAndStatisticChartToResData,
																	   FENROBEXResponse resComplianceScatterData,
																	   int complianceChapterNum)
		{
			return HandleStatisticPrmCommon(clientUTCOffset, componentPhysicalName, complianceSummaryAllTimeRangeMain,
				complianceSummaryAllTimeRangeList, complianceParamNameToRegularPrmData, resComplianceData, 
				complianceChapterAndStatisticChartToResData, resComplianceScatterData, 
				complianceChapterNum, _preTranslationStr, true);
		}

		/// <summary>
		/// Walks each event parameter once and looks at every chart it carries. EventsTable and
		/// TimeRangeEventsTable charts each get their own sub-report. Abnormality detailed-event
		/// charts add no report and only feed their events into allEventDataList. When
		/// IsNeedTotalEventsTableSummary is set, one Event Summary sub-report over all collected
		/// events closes the section.
		/// </summary>
		protected override void HandleEventsPrms(Guid compGuid, 
			                                                    ComplianceSummary complianceSummary, 
			                                                    PQZTimeSpan clientUTCOffset,
			                                                    MasterReportBase masterReport,
			                                                    List<ComplianceBaseParamSummary> complianceEventParamSummaryList)
		{
			// Shared across all parameters: AddTable fills it through ref and the abnormality
			// branch appends to it, then the closing summary reads it. The flag turns true when
			// any EventsTable or abnormality parameter has IsEventCountAboveLimit set, and it is
			// passed on to that summary.
			var allEventDataList = new List<EventsData>();
			var isPQEventPrmCountAboveLimit = false;
			foreach(var prmItem in complianceEventParamSummaryList)
			{
				// Each item is expected to be a ComplianceEventParamSummary. For any other type
				// the as cast yields null and the property read on the next line throws.
				var prmSum = prmItem as ComplianceEventParamSummary;
				// Only these seven result types are looked at; parameters of any other type add
				// nothing to the report or to the shared list.
				if (prmSum.ComplianceResultType == ComplianceResultEnum.EventsDetails ||
					prmSum.ComplianceResultType == ComplianceResultEnum.EventsSummary ||
					prmSum.ComplianceResultType == ComplianceResultEnum.EventsTimeRangeSummary ||
					prmSum.ComplianceResultType == ComplianceResultEnum.EventsDurationSummary ||
					prmSum.ComplianceResultType == ComplianceResultEnum.VoltageAbnormalityDetailedEvents ||
					prmSum.ComplianceResultType == ComplianceResultEnum.VoltageAbnormalityAdvancedStatistics ||
					prmSum.ComplianceResultType == ComplianceResultEnum.VoltageAbnormalityAdvanceDetailedEvent)
				{
					for (var i = 0; i < prmSum.ChartSummaryList.Count; i++)
					{
						var ChartDataItem = prmSum.ChartSummaryList[i];
						// Chart entries that are not ChartSummaryInfo are skipped.
						if (ChartDataItem is ChartSummaryInfo)
						{
							var resEventData = ChartDataItem as ChartSummaryInfo;
							if (resEventData.ChartType == ChartTypeEnum.EventsTable ||
								resEventData.ChartType == ChartTypeEnum.TimeRangeEventsTable)
							{
								// The cast holds because BuildEventSubReport in this class returns
								// an EN50160EventParamReport; overriding it to return another type
								// would make this cast throw.
								var report = (EN50160EventParamReport)BuildEventSubReport();
								// The translation key is the prefix, an underscore and ParamCode;
								// when no translation exists, the parameter's display name is used
								// instead.
								var prmName = TranslateOrSetDefault(_preTranslationStr + "_" + prmSum.ParamCode, prmSum.ParamDisplayName);
								var desc = GetPrmDesc(_preTranslationStr, prmSum, _networkNominal);
								report.AddComplianceParamHeader(prmName, desc);
								if (resEventData.ChartType == ChartTypeEnum.EventsTable)
								{
									if(prmSum.IsEventCountAboveLimit)
									{
										isPQEventPrmCountAboveLimit = true;
									}

									// Passing by ref lets AddTable add to or replace the shared
									// list, so these events reach the closing summary.
									report.AddTable(prmSum.EventRulesSummaryList,
																	   ref allEventDataList, _preTranslationStr, this);
									masterReport.AddSubReprtToMasterReport(report);

								}
								else
								{
									// Time-range tables neither add to allEventDataList nor set
									// the over-limit flag, so their events stay out of the closing
									// summary.
									report.AddTimeRangeTable(prmSum.EventRulesSummaryList, clientUTCOffset, prmSum, _preTranslationStr, this);
									if (complianceSummary.IsNeedTotalEventsTableSummary)
									{
										report.AddTimeRangeEventSummaryTable(prmSum, prmSum.EventRulesSummaryList, complianceSummary.MaxNumOfDetailsEvents, clientUTCOffset, _preTranslationStr, this);
									}
									// Unlike the plain events table above, this report is added
									// with false and is followed by a page break.
									masterReport.AddSubReprtToMasterReport(report, false);
									masterReport.AddPageBreakToMasterReport();
								}
							}
							else if (resEventData.ChartType == ChartTypeEnum.AbnormalityShortCircuitDetailedEvent ||
									 resEventData.ChartType == ChartTypeEnum.AbnormalityLowVoltageDetailedEvent)
							{
								if (prmSum.IsEventCountAboveLimit)
								{
									isPQEventPrmCountAboveLimit = true;
								}
								// Events from every rule summary are collected without building a
								// sub-report; they appear only in the closing summary.
								foreach(var eventItem in prmSum.EventRulesSummaryList)
								{
									allEventDataList.AddRange(eventItem.EventDataList);
								}
							}
						}
					}
				}
			}
			// This is the same flag that gates the per-time-range summary. When it is false,
			// nothing collected above is shown, even though allEventDataList was filled.
			if(complianceSummary.IsNeedTotalEventsTableSummary)
			{
				var report = (EN50160EventParamReport)BuildEventSubReport();
				// With the factory's prefix the key becomes
				// FENROBEX.Tasks.ExportEN50160Task_ExportEN50160Task_EventSummary, and it falls
				// back to Event Summary.
				var prmName = TranslateOrSetDefault(_preTranslationStr + "_EventSummary", "Event Summary");
				report.AddComplianceParamHeader(prmName, null);
				report.AddEventSummaryTable(allEventDataList, clientUTCOffset, complianceSummary.MaxNumOfDetailsEvents, isPQEventPrmCountAboveLimit, _preTranslationStr, this);
				masterReport.AddSubReprtToMasterReport(report, false);
			}
		}

		/// <summary>
		/// Builds the master report for one compliance summary. It adds the vendor picture first,
		/// then a header that carries the GetReportVersion value, then page info unless
		/// AdditionalReportInfo asks to omit the footer.
		/// </summary>
		protected override MasterReportBase HandleMasterReport(PQZTimeSpan clientUTCOffset, string complianceTypeStr, string[] confVals,
																		ComplianceParametersSelection complianceParametersSelection,
																		ComplianceSummary complianceSummaryAllTimeRangeMain,
																		string componentVirualName,
																		string feederName,
																		string componentUnitType,
																		string userImageURL)
		{
			// reportInLandscape stays at its default of false here.
			var masterReport = AddVendorPicture(complianceSummaryAllTimeRangeMain, complianceTypeStr, userImageURL);
			var reportVersion = GetReportVersion();
			masterReport.AddComplianceHeader(complianceSummaryAllTimeRangeMain, clientUTCOffset, componentVirualName, feederName, componentUnitType, complianceParametersSelection, reportVersion, _preTranslationStr, this, true);
			// When IsOmitReportFooter is true, no page info is added at all, so FooterTag and
			// confVals go unused.
			if (!complianceSummaryAllTimeRangeMain.AdditionalReportInfo.IsOmitReportFooter)
				masterReport.AddCompliancePageInfo(complianceSummaryAllTimeRangeMain.ComplianceName, complianceSummaryAllTimeRangeMain.AdditionalReportInfo.FooterTag, confVals, _preTranslationStr, this);
			return masterReport;
		}

		/// <summary>
		/// Variant for PQ summary windows. The first summary in the list drives the picture and the
		/// page info, while the header receives the whole list and both feeder dictionaries.
		/// </summary>
		protected override MasterReportBase HandleMasterReportForPQSummaryWindows(PQZTimeSpan clientUTCOffset, string complianceTypeStr, ComplianceParametersSelection complianceParametersSelection,
																						 List<ComplianceSummary> complianceSummaryAllTimeRangeList,
																						 string componentVirualName,
																						 string feederName,
																						 string componentUnitType,
																						 string userImageURL,
																						 Dictionary<Tuple<Guid, uint>, List<ComplianceSummary>> compFeederToComplianceSummary = null,
																						 Dictionary<Tuple<Guid, uint>, Tuple<string, string>> compFeederToVirtualName = null,
																						 bool complianceSummaryIsInLandscape = false)
		{
			// Landscape is chosen only when more than one feeder has a virtual name and files are
			// split per component. For example, two entries with the Component setting give true;
			// one entry or a null dictionary gives false.
			var partialMutiFeedersList = false;
			if (compFeederToVirtualName != null && compFeederToVirtualName.Count > 1
				&& _filePerComponentSetting == FilePerComponentSettingEnum.Component)
			{
				partialMutiFeedersList = true;
			}
			// complianceSummaryAllTimeRangeList must hold at least one summary, because index 0 is
			// read here and again below.
			var masterReport = AddVendorPicture(complianceSummaryAllTimeRangeList[0],  complianceTypeStr, userImageURL, partialMutiFeedersList);
			var reportVersion = GetReportVersion();
			masterReport.AddComplianceHeaderForPQSummaryReport(complianceSummaryAllTimeRangeList, clientUTCOffset, componentVirualName, feederName, componentUnitType, complianceParametersSelection, reportVersion, _preTranslationStr, this, false, compFeederToComplianceSummary, compFeederToVirtualName, complianceSummaryIsInLandscape);
			// Unlike HandleMasterReport, page info is added unconditionally here, with a null
			// footer tag and null configuration values.
			masterReport.AddCompliancePageInfo(complianceSummaryAllTimeRangeList[0].ComplianceName, null, null, _preTranslationStr, this);
			return masterReport;
		}

		/// <summary>
		/// This is the same literal as the AddIn attribute and AddonVersion, and both master-report
		/// methods put it into the header.
		/// </summary>
		protected override string GetReportVersion()
		{
			return "1.0.0.62";
		}

		public override string ReportName => "EN50160";

		#endregion
	}
}
