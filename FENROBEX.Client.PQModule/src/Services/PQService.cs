/*
 * Client-side power quality service that turns investigation and reporting requests into request
 * records, sends them to a server through the communication service, and unpacks the answers into
 * result and status pairs. GetPQData runs a fixed chain of requests: event classes and supported
 * columns, then the events themselves, then one evaluation-window request per compliance code,
 * then one summary record per usable window. The record index is the only link between each
 * request record and its answer. Report generation creates a server task, polls it until it ends,
 * downloads its attachments into the caller's stream map and then deletes the task. All progress
 * is reported through the settings callback. Apart from constants, the service's fields are only
 * the injected services, so calls do not share data with each other.
 */
#region Using Directives

using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Configurations;
using TelroLor;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Client.PQModule.Data;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Utility;
using FENROBEX.PowerQuality;
using FENROBEX.Data.Measurements.Statistics;
using FENROBEX.Client.Infrastructers.Events;
using Microsoft.Practices.Prism.Events;
using FENROBEX.CommonUI.Data;
using FENROBEX.Client.Infrastructers.Data.Workspace;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Events.Enums;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using Microsoft.Practices.Prism.Logging;
using System.Threading;
using FENROBEX.Data.Triggers.Immediate;
using FENROBEX.Data.Triggers;
using FENROBEX.PQZxml;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.PowerQuality.Results;
using System.Globalization;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.Translator;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.CommonUI.ParameterColorManager;
using TaskStatus = FENROBEX.Data.Tasks.Enums.TaskStatus;
using LocalizationSettings = FENROBEX.Data.LocalizationSettings.LocalizationSettings;
using CustomCultureDateTimeFormat = FENROBEX.Client.Infrastructers.Data.Workspace.CustomCultureDateTimeFormat;
using ManualDateTimeFormat = FENROBEX.Client.Infrastructers.Data.Workspace.ManualDateTimeFormat;

#endregion // Using Directives

namespace FENROBEX.Client.PQModule.Services
{
  /// <summary>
  /// Exported to MEF as IPQService with the Shared creation policy, so every importer in the
  /// container gets the same instance.
  /// </summary>
  [Export(typeof(IPQService))]
  [PartCreationPolicy(CreationPolicy.Shared)]
  public class PQService : IPQService
  {
    #region Private Members

    /// <summary>
    /// Resolves a ServerCompositeKey to a Server; each public method starts with this lookup and
    /// fails early when it returns null.
    /// </summary>
    private IDataService _dataService;
    private ILoggerFacade _logger;
    /// <summary>
    /// Carries every request in this class: awaited RequestAsync in most methods, the blocking
    /// Request in DeleteTask, and the callback overload in GetMeasurementParameters.
    /// </summary>
    private ICommunicationService _communicationService;
    private const int MAX_EVENTS = 5000;
    /// <summary>
    /// Used only by GetTaskAttachment to fetch report files once the server task has finished.
    /// </summary>
    private IDownloadService _downloadService;
    /// <summary>
    /// Sent under REPORT_NAMES in the task container that GeneratePQReport builds.
    /// </summary>
    private const string REPORT_NAME = "PQReport";
    #endregion //Private Members

    #region Public Methods
    /// <summary>
    /// Sends one GetSlidingWindowSummaryScore record and parses the full compliance summary string
    /// from the answer. Each failure maps to a status: an unknown server gives Unknown, a transport
    /// failure gives the response status, an ErrorRecord gives its own status, an answer of another
    /// type gives Unknown, a non-OK operation gives its status, and a parse exception is logged and
    /// gives Unknown with a null summary.
    /// </summary>
    public async Task<FENROBEXResultStatusPair<ComplianceSummary>> GetComplianceSummary(ServerCompositeKey serverKey, Guid component, string code, PQZDateTime start, PQZDateTime end, uint network,
                                uint feeder)
    {
      FENROBEX.Client.Infrastructers.Data.Server server = _dataService.GetServer(serverKey);
      if (server == null)
      {
        return new FENROBEXResultStatusPair<ComplianceSummary>(null, (PQZStatus.Unknown));
      }
      // The request carries a new GUID and the root server's session ID, and it is sent to the
      // root server's URL below.
      FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

      // ok, we got a request and a server and we are connected, lets start / order compliance summary
      // see PQCom Compliance_ListenerCore.Run for the request structure
      OperationRequestRecord rr = CreateRunningComplianceRequest(component, code, start, end, network, feeder);
      // Only one record goes in, so its answer is read from index 0.
      req.AddRecord(rr);

      // No cancellation token or timeout is passed, so this waits for whatever the communication
      // service uses by default.
      var pr = await _communicationService.RequestAsync(req, server.RootServer.URL);

      // The transport status is checked before Response is touched; when it is not OK the response
      // body is not read.
      if (pr.ResponseStatus != PQZStatus.OK)
      {
        return new FENROBEXResultStatusPair<ComplianceSummary>(null, pr.ResponseStatus);
      }

      FENROBEXRecordBase record = pr.Response.GetRecord(0);

      if (record is ErrorRecord)
      {
        ErrorRecord er = record as ErrorRecord;

        return new FENROBEXResultStatusPair<ComplianceSummary>(null, er.Status);
      }
      OperationResponseRecord res = record as OperationResponseRecord;

      if (res == null)
      {
        return new FENROBEXResultStatusPair<ComplianceSummary>(null, PQZStatus.Unknown);
      }

      if (res.Status != PQZStatus.OK)
      {
        return new FENROBEXResultStatusPair<ComplianceSummary>(null, res.Status);
      }

      // ACTUAL_VALUE holds a list of strings; only its first element is parsed, as the full
      // summary string.
      var actualValue = res.OperationConfigurationResult.GetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.ACTUAL_VALUE);

      ComplianceSummary sum = null;
      try
      {
        // An empty or null list makes First throw, which the catch below turns into an Unknown
        // status.
        sum = PowerQualityUtility.ParseComplianceFullSummaryString(actualValue.First());
      }
      catch (Exception ex)

      {
        UILoggerUtils.LogException(ex, false);
        // The summary is still null here, because the assignment only happens when parsing
        // succeeds.
        return new FENROBEXResultStatusPair<ComplianceSummary>(sum, PQZStatus.Unknown);
      }
      return new FENROBEXResultStatusPair<ComplianceSummary>(sum, PQZStatus.OK);
    }


    /// <summary>
    /// Batches a compliance summary record and a base-data record in one request, then parses each
    /// answer into its own container. Each container keeps its own status, so the summary can fail
    /// while the parameter data succeeds, or the other way round. The outer status is OK whenever
    /// transport worked and neither parser threw.
    /// </summary>
    public async Task<FENROBEXResultStatusPair<Tuple<ObjectConfigurationContainer<Guid, ComplianceSummary>, ObjectConfigurationContainer<Guid, MeasurementParameterAndValuesContainer>>>> 
      GetComplianceSummaryAndParameterData(ServerCompositeKey serverKey, Guid component, string code, PQZDateTime start, PQZDateTime end, uint network,
                                uint feeder, List<MeasurementParameterBase> parametersToSend, int wishPoints)
    {
      FENROBEX.Client.Infrastructers.Data.Server server = _dataService.GetServer(serverKey);

      // Stays null on every early exit, so callers must check the status before reading the tuple.
      Tuple < ObjectConfigurationContainer<Guid, ComplianceSummary>, ObjectConfigurationContainer<Guid, MeasurementParameterAndValuesContainer>> result =
         null;

      if (server == null)
      {
        return new FENROBEXResultStatusPair<Tuple<ObjectConfigurationContainer<Guid, ComplianceSummary>, ObjectConfigurationContainer<Guid, MeasurementParameterAndValuesContainer>>>(result, (PQZStatus.Unknown));
      }
      FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

      // ok, we got a request and a server and we are connected, lets start / order compliance summary
      // see PQCom Compliance_ListenerCore.Run for the request structure
      OperationRequestRecord rr = CreateRunningComplianceRequest(component, code, start, end, network, feeder);
      // Record order matters: the compliance answer is read from index 0 and the parameter answer
      // from index 1.
      req.AddRecord(rr);

      //get parameters data


      Nullable<uint> teimZoneID;
      long teimZoneOffsetTicks;

      // Fills the nullable time zone ID and the UTC offset ticks from the localization settings;
      // both are passed into the base-data record.
      LocalizationSettingsUtils.GetTimeZoneIDAndUTCOffset(out teimZoneID, out teimZoneOffsetTicks);

      // The parameter list is copied into a new list, so the record does not hold the caller's
      // list. MaximumPQ is the calculation type, and no filter group is given, unlike
      // GetMeasurementParameters.
      GetBaseDataRecord getBaseDataRecord = new GetBaseDataRecord(component, start.TicksTelroLor, end.TicksTelroLor, new List<MeasurementParameterBase>(parametersToSend) , CalculationTypeEnum.MaximumPQ, wishPoints,
                                                                  teimZoneOffsetTicks, null, false, teimZoneID, false, false, FENROBEXClientWorkspace.Instance.InvestigationSettings.FlaggingApproach,true);
      req.AddRecord(getBaseDataRecord);

      var pr = await _communicationService.RequestAsync(req, server.RootServer.URL);

      if (pr.ResponseStatus != PQZStatus.OK)
      {
        return new FENROBEXResultStatusPair<Tuple<ObjectConfigurationContainer<Guid, ComplianceSummary>, ObjectConfigurationContainer<Guid, MeasurementParameterAndValuesContainer>>>(result, pr.ResponseStatus);
      }

      // Any exception while reading or parsing either record turns the whole result into Unknown
      // with a null tuple.
      try
      {
        var complianceSummaryContainer = ParseComplianceData(component, pr.Response.GetRecord(0));
        var parameterData = ParseParameterData(component, pr.Response.GetRecord(1));

        result = new Tuple<ObjectConfigurationContainer<Guid, ComplianceSummary>, ObjectConfigurationContainer<Guid, MeasurementParameterAndValuesContainer>>(complianceSummaryContainer,parameterData);
      }
      catch (Exception)

      {
        return new FENROBEXResultStatusPair<Tuple<ObjectConfigurationContainer<Guid, ComplianceSummary>, ObjectConfigurationContainer<Guid, MeasurementParameterAndValuesContainer>>>(result, PQZStatus.Unknown);
      }
      return new FENROBEXResultStatusPair<Tuple<ObjectConfigurationContainer<Guid, ComplianceSummary>, ObjectConfigurationContainer<Guid, MeasurementParameterAndValuesContainer>>>(result, PQZStatus.OK);
    }

    /// <summary>
    /// Follows the same decision chain as GetComplianceSummary, but wraps the outcome in a
    /// container keyed by component. A summary parse failure is logged and becomes Unknown, not an
    /// exception.
    /// </summary>
    private ObjectConfigurationContainer<Guid, ComplianceSummary> ParseComplianceData(Guid component, FENROBEXRecordBase @record)
    {
      if (record is ErrorRecord)
      {
        ErrorRecord er = record as ErrorRecord;

        return new ObjectConfigurationContainer<Guid, ComplianceSummary>(component, er.Status, null);
      }
      OperationResponseRecord res = record as OperationResponseRecord;

      if (res == null)
      {
        return new ObjectConfigurationContainer<Guid, ComplianceSummary>(component, PQZStatus.Unknown, null);
      }

      if (res.Status != PQZStatus.OK)
      {
        return new ObjectConfigurationContainer<Guid, ComplianceSummary>(component, res.Status, null);
      }

      var actualValue = res.OperationConfigurationResult.GetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.ACTUAL_VALUE);

      ComplianceSummary sum = null;
      try
      {
        sum = PowerQualityUtility.ParseComplianceFullSummaryString(actualValue.First());
      }
      catch (Exception ex)
      {
        UILoggerUtils.LogException(ex, false);
        return new ObjectConfigurationContainer<Guid, ComplianceSummary>(component, PQZStatus.Unknown, null);
      }
      return new ObjectConfigurationContainer<Guid, ComplianceSummary>(component, PQZStatus.OK,sum);
    }

    /// <summary>
    /// An ErrorRecord gives its own status, a BaseDataRecord gives its status and, when OK, its
    /// measurement container, and any other record type gives Unknown with no data.
    /// </summary>
    private ObjectConfigurationContainer<Guid, MeasurementParameterAndValuesContainer> ParseParameterData(Guid component, FENROBEXRecordBase @record)
    {
      if (record is ErrorRecord)
      {
        ErrorRecord er = record as ErrorRecord;
        return new ObjectConfigurationContainer<Guid, MeasurementParameterAndValuesContainer>(component, er.Status, null);
      }

      BaseDataRecord bdr = record as BaseDataRecord;
      if (bdr != null)
      {
        if (bdr.Status != PQZStatus.OK)
        {
          return new ObjectConfigurationContainer<Guid, MeasurementParameterAndValuesContainer>(component, bdr.Status, null);
        }

        return new ObjectConfigurationContainer<Guid, MeasurementParameterAndValuesContainer>(component, bdr.Status, bdr.MeasurementContainer);
      }
      return new ObjectConfigurationContainer<Guid, MeasurementParameterAndValuesContainer>(component, PQZStatus.Unknown, null);
    }
    /// <summary>
    /// Builds two configuration containers. The task container is sent as is; the template
    /// container holds report-rendering options, is serialized to XML and is embedded in the task
    /// container under STD_TASK_CONFIGURATIONS. IS_REPORT, OUTPUT_TYPES, the measurement points and
    /// the trigger go into both. After the server accepts the task, SendTaskUpdateRequest takes
    /// over polling and download, and every stage is reported through settings.Callback(state,
    /// status, progress).
    /// </summary>
    public async Task GeneratePQReport(GenerateReportParameterSettings settings)
    {
      // let's start by retrieving all data, and order a report task
      settings.Callback(ReportGenerateState.CreateReportTask, PQZStatus.OK, 0);
      // The first CreateReportTask callback, just above, fires before the server lookup, so it
      // fires even when the lookup fails.
      var server = _dataService.GetServer(settings.ServerKey);

      if (server == null)
      {
        settings.Callback(ReportGenerateState.FailedToCreateReport, PQZStatus.Unknown, 0);
        return;
      }

      // The same token is passed to the create request and to the polling and download steps that
      // follow.
      var token = settings.CancellationTokenSource.Token;

      // Unlike the other methods here, this request takes the session ID from server.SessionID and
      // the URL from settings.ServerKey.RootURL.
      FENROBEXRequest preq = new FENROBEXRequest();
      preq.SessionID = server.SessionID;
      preq.ID = Guid.NewGuid();


      ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();

      ConfigurationParameterAndValueContainer templateContainer = new ConfigurationParameterAndValueContainer();

      container.AddParamWithValue(StandardConfigurationEnum.REPORT_NAMES, REPORT_NAME);
      templateContainer.AddParamWithValue(StandardConfigurationEnum.IS_REPORT, true);

      container.AddParamWithValue(StandardConfigurationEnum.IS_REPORT, true);

      byte outputTypeNum = 3;// Word
      container.AddParamWithValue(StandardConfigurationEnum.OUTPUT_TYPES, outputTypeNum);
      templateContainer.AddParamWithValue(StandardConfigurationEnum.OUTPUT_TYPES, outputTypeNum);

      // The report covers exactly one measurement point, built from the selected component and
      // feeder.
      ComponentMeasurementPoint component = new ComponentMeasurementPoint(settings.Component, settings.Feeder);

      var taskSelectedCompAndTags = new TaskSelectedComponentsAndTags(new List<ComponentMeasurementPoint>() { component });

      // The serialized selection string is stored in both containers under
      // COMPONENT_MEASUREMENT_POINTS.
      string csvString = TaskXMLUtility.WriteTaskComponentsAndTags(taskSelectedCompAndTags, true);
      container.AddParamWithValue(StandardConfigurationEnum.COMPONENT_MEASUREMENT_POINTS, csvString);
      templateContainer.AddParamWithValue(StandardConfigurationEnum.COMPONENT_MEASUREMENT_POINTS, csvString);

      PQZDateTime startTime = new PQZDateTime(settings.Start);
      PQZDateTime endTime = new PQZDateTime(settings.End);

      // One offset is taken at settings.Start and applies to the whole range; it feeds
      // UTC_OFFSET_TICKS below.
      PQZTimeSpan utf = LocalizationSettings.Instance.UtcOffset.GetUtcOffset(settings.Start);

      // The immediate trigger carries the start and end ticks, and its XML form goes into both
      // containers.
      var triggerXml = FENROBEXTriggerUtility.GetXMLString(new FENROBEXImmediateTrigger(true, long.MaxValue, startTime.TicksTelroLor, endTime.TicksTelroLor));

      container.AddParamWithValue(StandardConfigurationEnum.TRIGGER_MEASUREMENT_POINTS, triggerXml);
      templateContainer.AddParamWithValue(StandardConfigurationEnum.TRIGGER_MEASUREMENT_POINTS, triggerXml);

      //more global configuration
      templateContainer.AddParamWithValue(StandardConfigurationEnum.RUN_SINGLE_TASK_FOR_EACH_WINDOW, FENROBEXClientWorkspace.Instance.RunSingleReportForEachWindow);
      templateContainer.AddParamWithValue(StandardConfigurationEnum.COMPLIANCE_SUMMARY_CODE, settings.ComplianceCode);
      templateContainer.AddParamWithValue(StandardConfigurationEnum.STD_FEEDER, settings.Feeder);
      templateContainer.AddParamWithValue(StandardConfigurationEnum.STD_NETWORK, settings.Network);
      // The template takes the language from TranslationManager, while the task container later
      // takes it from LocalizationSettings, so the two entries can hold different values.
      templateContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_LANGUAGE, TranslationManager.Instance.CurrentLanguage.Name);
      templateContainer.AddParamWithValue(StandardConfigurationEnum.UTC_OFFSET_TICKS, utf.TicksTelroLor);
      // Read here and used by the switch below to choose where separators, date order and time
      // format come from.
      var dateTimeFormatMode = FENROBEXClientWorkspace.Instance.LocalizationSettings.DateTimeFormat.DateTimeFormatMode;
      templateContainer.AddParamWithValue(StandardConfigurationEnum.GLOBALIZATION_METHOD, (byte)2);

      /////////////////set parameter colors
      String parameterColors = FENROBEX.CommonUI.ParameterColorManager.ParameterColorManager.Instance.GetPhaseColorsAsXmlString();
      templateContainer.AddParamWithValue(StandardConfigurationEnum.REPORT_DATA_GROUP_COLORS, parameterColors);
      templateContainer.AddParamWithValue(StandardConfigurationEnum.IS_PQM_SYNCED, FENROBEXClientWorkspace.Instance.SynchronizePQModule);

      // The sliding-window layout options are added only when the PQ module is synced, the range
      // is longer than the evaluation window, and one report per window is not requested.
      if (FENROBEXClientWorkspace.Instance.SynchronizePQModule && settings.TimeRangeIsLongerThanEvaluationWindow && 
                                                             (!FENROBEXClientWorkspace.Instance.RunSingleReportForEachWindow))
      {
        templateContainer.AddParamWithValue(StandardConfigurationEnum.SLIDING_WINDOW_COMPLIANCE_HEADER_DETAILS_ORIENTATION, (byte)1);
        templateContainer.AddParamWithValue(StandardConfigurationEnum.SLIDING_WINDOW_COMPLIANCE_CHAPTER_BREAK, true);
        CustomConfiguration contentConfCustomDate = new CustomConfiguration("TASK_CREATE_COMPLIANCE_SUMMARY_IN_LANDSCAPE", FENROBEXType.CUSTOM);
        // A custom configuration key, TASK_CREATE_COMPLIANCE_SUMMARY_IN_LANDSCAPE, is created by
        // name and set to false.
        templateContainer.AddParamWithValue(contentConfCustomDate, false);
      }

      //get UI sensitive time format


      switch (dateTimeFormatMode)
      {
        // SystemDefault and CustomCulture share one path: the separators come from a culture,
        // while the time format and the date order always come from the TimeFormatProvider.
        case DateTimeFormatMode.SystemDefault:
        case DateTimeFormatMode.CustomCulture:
          CultureInfo systemCI = CultureInfo.CurrentCulture;
          // If the custom culture name cannot be turned into a CultureInfo, or the format is not a
          // CustomCultureDateTimeFormat, the exception is swallowed and the current culture is
          // used.
          try
          {
            if (dateTimeFormatMode == DateTimeFormatMode.CustomCulture)
            {
              systemCI = new CultureInfo(((FENROBEXClientWorkspace.Instance.LocalizationSettings.DateTimeFormat) as CustomCultureDateTimeFormat).CurrentCulture);
            }
          }
          catch (Exception) { }
          var localTimeFormat = LocalizationSettings.Instance.TimeFormatProvider.GetTimeFormat();
          var localDateOrderEnum = LocalizationSettings.Instance.TimeFormatProvider.GetDayMonthYearOrder();

          var localDateSeperator = systemCI.DateTimeFormat.DateSeparator;
          var localTimeSeperator = systemCI.DateTimeFormat.TimeSeparator;

          templateContainer.AddParamWithValue(StandardConfigurationEnum.OUTPUT_FILE_GLOBALIZATION_DATE_SEPERATOR, localDateSeperator);
          templateContainer.AddParamWithValue(StandardConfigurationEnum.OUTPUT_FILE_GLOBALIZATION_TIME_SEPERATOR, localTimeSeperator);
          templateContainer.AddParamWithValue(StandardConfigurationEnum.OUTPUT_FILE_GLOBALIZATION_DATE_ORDER, (byte)localDateOrderEnum);
          templateContainer.AddParamWithValue(StandardConfigurationEnum.OUTPUT_FILE_GLOBALIZATION_TIME_FORMAT, (byte)localTimeFormat);
          break;
        // In Manual mode the date order and time format come from the manual settings, but the
        // separators come from the current thread's culture. A mode with no matching case adds
        // none of these four keys.
        case DateTimeFormatMode.Manual:
          ManualDateTimeFormat manualDateTimeFormat = FENROBEXClientWorkspace.Instance.LocalizationSettings.DateTimeFormat as ManualDateTimeFormat;
          var nativeDateSeperator = System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.DateSeparator;
          var nativeTimeSeperator = System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.TimeSeparator;

          templateContainer.AddParamWithValue(StandardConfigurationEnum.OUTPUT_FILE_GLOBALIZATION_DATE_ORDER, (byte)manualDateTimeFormat.DateOrder);
          templateContainer.AddParamWithValue(StandardConfigurationEnum.OUTPUT_FILE_GLOBALIZATION_TIME_FORMAT, (byte)manualDateTimeFormat.TimeFormat);
          templateContainer.AddParamWithValue(StandardConfigurationEnum.OUTPUT_FILE_GLOBALIZATION_DATE_SEPERATOR, nativeDateSeperator);
          templateContainer.AddParamWithValue(StandardConfigurationEnum.OUTPUT_FILE_GLOBALIZATION_TIME_SEPERATOR, nativeTimeSeperator);
          break;
      }

      // Exactly one UTC offset description is sent, by type. A custom offset is sent as hours, a
      // client default sends the local time zone ID, and a custom time zone sends its configured
      // ID; any other type adds neither key.
      if (FENROBEXClientWorkspace.Instance.LocalizationSettings.UTCOffset.UTCOffsetType == UTCOffsetType.CustomUTCOffset)
      {
        templateContainer.AddParamWithValue(StandardConfigurationEnum.OUTPUT_FILE_GLOBALIZATION_UTC_OFFSET_TYPE, (byte)UTCOffsetType.CustomUTCOffset);
        // TotalHours keeps fractions, so an offset of 5 hours 30 minutes is sent as 5.5f.
        templateContainer.AddParamWithValue(StandardConfigurationEnum.OUTPUT_FILE_GLOBALIZATION_UTC_OFFSET, (float)LocalizationSettings.Instance.UtcOffset.GetUtcOffset(settings.Start).TotalHours);

      }
      else if (FENROBEXClientWorkspace.Instance.LocalizationSettings.UTCOffset.UTCOffsetType == UTCOffsetType.ClientDefaultTimeZone)
      {
        templateContainer.AddParamWithValue(StandardConfigurationEnum.OUTPUT_FILE_GLOBALIZATION_UTC_OFFSET_TYPE, (byte)UTCOffsetType.ClientDefaultTimeZone);
        templateContainer.AddParamWithValue(StandardConfigurationEnum.OUTPUT_FILE_GLOBALIZATION_TIMEZONE_ID, TimeZoneInfo.Local.Id);
      }
      else if (FENROBEXClientWorkspace.Instance.LocalizationSettings.UTCOffset.UTCOffsetType == UTCOffsetType.CustomTimeZone)
      {
        CustomTimeZoneUtcOffsetSettings customTimeZoneUTCOffsetSettings = FENROBEXClientWorkspace.Instance.LocalizationSettings.UTCOffset as CustomTimeZoneUtcOffsetSettings;
        templateContainer.AddParamWithValue(StandardConfigurationEnum.OUTPUT_FILE_GLOBALIZATION_UTC_OFFSET_TYPE, (byte)UTCOffsetType.CustomTimeZone);
        templateContainer.AddParamWithValue(StandardConfigurationEnum.OUTPUT_FILE_GLOBALIZATION_TIMEZONE_ID, customTimeZoneUTCOffsetSettings.CurrentTimeZoneID);
      }
      templateContainer.AddParamWithValue(StandardConfigurationEnum.NUMBER_DECIMAL_PLACES, (uint)LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);
      templateContainer.AddParamWithValue(StandardConfigurationEnum.PERCENT_DECIMAL_PLACES, (uint)LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);
      // If the number-format culture cannot be resolved, the exception is swallowed and
      // NUMBER_FORMATTING_CULTURE is left out.
      try
      {
        templateContainer.AddParamWithValue(StandardConfigurationEnum.NUMBER_FORMATTING_CULTURE, LocalizationSettings.Instance.NumberFormatSettings.GetCulture().Name);
      }
      catch(Exception)
      {

      }
      // The task name is the compliance code itself, and the task code and version are copied from
      // settings.
      container.AddParamWithValue(StandardConfigurationEnum.STD_TASK_NAME, settings.ComplianceCode);
      container.AddParamWithValue(StandardConfigurationEnum.STD_TASK_CODE, settings.TaskCode);
      container.AddParamWithValue(StandardConfigurationEnum.STD_TASK_VERSION, settings.TaskVersion);
      container.AddParamWithValue(StandardConfigurationEnum.STD_TASK_LANGUAGE, LocalizationSettings.Instance.CurrentLanguage.Language);

      // The task starts with a progress of 0.
      container.AddParamWithValue(StandardConfigurationEnum.TASK_PROGRESS, 0d);

      string notificationsXml = TaskXMLUtility.WriteTaskRequiredNotifications(new TaskRequiredNotifications(false), true);
      container.AddParamWithValue(StandardConfigurationEnum.STD_TASK_RQUIRED_NOTIFICATIONS, notificationsXml);

      // The template is serialized here, so any template key added after this line would not reach
      // the server.
      string xmlTemplate = PQZxmlWriter.WriteParameterAndValueContainer(templateContainer, false, false, null);
      container.AddParamWithValue(StandardConfigurationEnum.STD_TASK_CONFIGURATIONS, xmlTemplate);

      // AddNewReport is sent with a null object ID; the task container alone describes the report.
      OperationRequestRecord orr = new OperationRequestRecord(null, OperationType.AddNewReport, container);
      preq.AddRecord(orr);

      // A second CreateReportTask callback, now with NaN progress, is sent just before the request
      // goes out.
      settings.Callback(ReportGenerateState.CreateReportTask, PQZStatus.OK, double.NaN);

      var resp = await _communicationService.RequestAsync(preq, settings.ServerKey.RootURL, token);

      if (resp.ResponseStatus != PQZStatus.OK)
      {
        settings.Callback(ReportGenerateState.FailedToCreateReport, resp.ResponseStatus, double.NaN);
        return;
      }

      if (resp.ResponseStatus != PQZStatus.OK)
      {
        settings.Callback(ReportGenerateState.FailedToCreateReport, resp.ResponseStatus, double.NaN);
      }

      if (resp.Response.GetRecord(0) is ErrorRecord)
      {
        ErrorRecord er = resp.Response.GetRecord(0) as ErrorRecord;
        settings.Callback(ReportGenerateState.FailedToCreateReport, er.Status, double.NaN);
      }

      // Any first record that is not an OperationResponseRecord leaves ee null and ends the method
      // with FailedToCreateReport.
      var ee = resp.Response.GetRecord(0) as OperationResponseRecord;

      if (ee == null)
      {
        settings.Callback(ReportGenerateState.FailedToCreateReport, PQZStatus.Unknown, double.NaN);
        return;
      }

      if (ee.Status != PQZStatus.OK || ee.OperationConfigurationResult == null)
      {
        settings.Callback(ReportGenerateState.FailedToCreateReport, ee.Status, double.NaN);
        return;
      }

      Guid taskID;

      // The server returns the new task ID as a string under STD_TASK_ID; a missing or malformed
      // ID ends report creation.
      if (!Guid.TryParse(ee.OperationConfigurationResult.GetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_ID), out taskID))
      {
        settings.Callback(ReportGenerateState.FailedToCreateReport, ee.Status, double.NaN);
        return;
      }

      // A cancellation requested while the task was being created is reported here, and polling is
      // not started.
      if (token.IsCancellationRequested)
      {
        settings.Callback(ReportGenerateState.CanceledByUser, PQZStatus.OK, 0);
        return;
      }
      else 
      {
        // From here on, polling drives all further callbacks, including the download stage.
        var taskStatus = await SendTaskUpdateRequest(taskID, server, settings, token);
      }
    }

    /// <summary>
    /// Polls one server task until it ends. Each round sends a fresh GetReport request and reads
    /// the first task from the CSA_TASKS_LIST XML. Running, Created and Queued report progress and
    /// poll again. Finished reports 100 and downloads attachments; MaxTimeRangeReached and any
    /// other status report a failure and delete the task. A cancellation seen before the request
    /// returns without deleting the task, while one seen after a response deletes it first.
    /// Failures return the failing status, a cancellation returns OK, and the normal exit returns
    /// taskStatus, which is never changed from OK.
    /// </summary>
    private async Task<PQZStatus> SendTaskUpdateRequest(Guid taskID, Server server, GenerateReportParameterSettings settings, CancellationToken ct)
    {

      if (ct.IsCancellationRequested)
      {
        settings.Callback(ReportGenerateState.CanceledByUser, PQZStatus.OK, 0);
        return PQZStatus.OK;
      }

      PQZStatus taskStatus = PQZStatus.OK;

      bool isFinished = false;

      while (!isFinished)
      {
        // A new request, with a new GUID, is built for every round.
        FENROBEXRequest req = CreateTaskStatusRequest(taskID, server);

        if (ct.IsCancellationRequested)
        {
          settings.Callback(ReportGenerateState.CanceledByUser, PQZStatus.OK, 0);
          return PQZStatus.OK;
        }

        var resp = await _communicationService.RequestAsync(req, server.RootServer.URL, ct);

        IEnumerable<TaskListData> taskList = null;

        if (resp.ResponseStatus != PQZStatus.OK)
        {
          settings.Callback(ReportGenerateState.FailedToCreateReport, resp.ResponseStatus, double.NaN);
          return resp.ResponseStatus;
        }

        if (ct.IsCancellationRequested)
        {
          DeleteTask(settings.ServerKey, taskID);
          settings.Callback(ReportGenerateState.CanceledByUser, PQZStatus.OK, 0);
          return PQZStatus.OK;
        }

        var answer = resp.Response.GetRecord(0);

        if (answer is ErrorRecord)
        {
          ErrorRecord er = answer as ErrorRecord;
          settings.Callback(ReportGenerateState.FailedToCreateReport, er.Status, double.NaN);
          return er.Status;
        }

        var answerRecord = answer as OperationResponseRecord;

        if (answerRecord == null)
        {
          settings.Callback(ReportGenerateState.FailedToCreateReport, PQZStatus.Unknown, double.NaN);
          return PQZStatus.Unknown;
        }

        if (answerRecord.Status != PQZStatus.OK || answerRecord.OperationConfigurationResult == null)
        {
          settings.Callback(ReportGenerateState.FailedToCreateReport, answerRecord.Status, double.NaN);
          return answerRecord.Status;
        }

        // The task status comes back as XML under CSA_TASKS_LIST; a null or empty string is
        // reported as FailedToGetUpdateFromTask.
        var taskStatusXml = answerRecord.OperationConfigurationResult.GetConfigurationValue<string>(StandardConfigurationEnum.CSA_TASKS_LIST);
        if (string.IsNullOrEmpty(taskStatusXml))
        {
          settings.Callback(ReportGenerateState.FailedToGetUpdateFromTask, answerRecord.Status, double.NaN);
          return answerRecord.Status;
        }

        try
        {
          taskList = TaskXMLUtility.ReadXMLToTaskListStatus(taskStatusXml);

          if (ct.IsCancellationRequested)
          {
            DeleteTask(settings.ServerKey, taskID);
            settings.Callback(ReportGenerateState.CanceledByUser, PQZStatus.OK, 0);
            return PQZStatus.OK;
          }
          // The request names one task GUID, so only the first entry is read. An empty list makes
          // First throw, and the catch below reports a failure and deletes the task.
          var task = taskList.First();

          if (task.TaskStatus == TaskStatus.Running || task.TaskStatus == TaskStatus.Created
                                                    || task.TaskStatus == TaskStatus.Queued)
          {
            // The server's task progress is passed through as the callback's progress value.
            settings.Callback(ReportGenerateState.Running, answerRecord.Status, task.Progress);
            continue;
          }
          else if (task.TaskStatus == TaskStatus.Finished)
          {
            settings.Callback(ReportGenerateState.FinishToRunSuccessfully, answerRecord.Status,
                              100);
            isFinished = true;
            // isFinished is set before the download is awaited, so the loop ends once
            // GetTaskAttachment returns, whatever it reports.
            await GetTaskAttachment(server, taskID, settings, ct);
            continue;
          }
          else if (task.TaskStatus == TaskStatus.MaxTimeRangeReached)
          {

            // A range the server refuses is reported as TimeRangeIsTooLong, with Unknown as the
            // status, and the task is deleted.
            settings.Callback(ReportGenerateState.TimeRangeIsTooLong, PQZStatus.Unknown,
                              double.NaN);
            DeleteTask(settings.ServerKey, taskID);
            isFinished = true;
            continue;
          }
          else
          {
            settings.Callback(ReportGenerateState.FailedToCreateReport, PQZStatus.Unknown,
                              double.NaN);
            DeleteTask(settings.ServerKey, taskID);
            isFinished = true;
            continue;
          }
        }
        catch (Exception ex)
        {
          // This covers XML parsing errors, an empty task list and exceptions thrown by the
          // callbacks inside the try.
          settings.Callback(ReportGenerateState.FailedToCreateReport, PQZStatus.Unknown,
                              double.NaN);
          DeleteTask(settings.ServerKey, taskID);
          UILoggerUtils.LogException(ex, false);
          return PQZStatus.Unknown;

        }
      }
      return taskStatus;
    }

    /// <summary>
    /// Builds the polling request: a GetReport operation addressed to server.ID, carrying the task
    /// ID string under TaskGuid.
    /// </summary>
    private static FENROBEXRequest CreateTaskStatusRequest(Guid taskID, Server server)
    {
      FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

      ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();

      container.AddParamWithValue(StandardConfigurationEnum.TaskGuid, taskID.ToString());

      OperationRequestRecord orr = new OperationRequestRecord(server.ID, OperationType.GetReport, container);

      req.AddRecord(orr);

      return req;
    }

    /// <summary>
    /// Deletes a server task by sending STD_TASK_ID and TASK_FORCE_DELETE with the blocking Request
    /// call, so the calling thread waits for the answer. It returns that response status, or
    /// Unknown when the server key is not found.
    /// </summary>
    private PQZStatus DeleteTask(ServerCompositeKey serverKey, Guid task)
    {
      FENROBEX.Client.Infrastructers.Data.Server server = _dataService.GetServer(serverKey);

      if (server != null)
      {
        FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
        ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
        container.AddParamWithValue(StandardConfigurationEnum.STD_TASK_ID, task.ToString());
        container.AddParamWithValue(StandardConfigurationEnum.TASK_FORCE_DELETE, true);

        OperationRequestRecord orr = new OperationRequestRecord(server.ID, OperationType.DeleteReport, container);

        req.AddRecord(orr);

        var resp = _communicationService.Request(req, serverKey.RootURL);
        return resp.ResponseStatus;
      }
      return PQZStatus.Unknown;
    }
    /// <summary>
    /// Fetches the finished task's log with GetReportLogData, reads the first task and its first
    /// instance, and downloads each listed attachment into settings.Streams. Only downloads whose
    /// status is OK are stored. Exceptions inside the download loop are logged without a failure
    /// callback. The finally block deletes the task once the loop ends, whether it finished,
    /// returned or threw.
    /// </summary>
    private async Task GetTaskAttachment(FENROBEX.Client.Infrastructers.Data.Server server, Guid taskID, GenerateReportParameterSettings settings, CancellationToken ct)
    {
      if (ct.IsCancellationRequested)
      {
        settings.Callback(ReportGenerateState.CanceledByUser, PQZStatus.OK, 0);
        DeleteTask(settings.ServerKey, taskID);
        return;
      }

      FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

      ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();

      container.AddParamWithValue(StandardConfigurationEnum.TaskGuid, taskID.ToString());

      // The log request uses the TaskGuid key, the same key as polling, while DeleteTask uses
      // STD_TASK_ID.
      OperationRequestRecord orr = new OperationRequestRecord(server.ID, OperationType.GetReportLogData, container);

      req.AddRecord(orr);

      var resp = await _communicationService.RequestAsync(req, server.RootServer.URL, ct);

      if (resp.ResponseStatus != PQZStatus.OK)
      {
        settings.Callback(ReportGenerateState.FailedToCreateReport, resp.ResponseStatus, double.NaN);
        return;
      }

      var answer = resp.Response.GetRecord(0);

      if (answer is ErrorRecord)
      {
        ErrorRecord er = answer as ErrorRecord;
        settings.Callback(ReportGenerateState.FailedToCreateReport, er.Status, double.NaN);
        return;
      }

      var answerRecord = answer as OperationResponseRecord;

      if (answerRecord == null)
      {
        settings.Callback(ReportGenerateState.FailedToCreateReport, PQZStatus.Unknown, double.NaN);
        return;
      }

      if (answerRecord.Status != PQZStatus.OK || answerRecord.OperationConfigurationResult == null)
      {
        settings.Callback(ReportGenerateState.FailedToCreateReport, answerRecord.Status, double.NaN);
        return;
      }

      // The log XML is read from CSA_TASKS_LIST, the same key as the status list.
      var taskLogXml = answerRecord.OperationConfigurationResult.GetConfigurationValue<string>(StandardConfigurationEnum.CSA_TASKS_LIST);
      if (string.IsNullOrEmpty(taskLogXml))
      {
        settings.Callback(ReportGenerateState.FailedToGetUpdateFromTask, answerRecord.Status, double.NaN);
        return;
      }
      try
      {
        var taskLog = TaskXMLUtility.ReadXMLToTaskLog(taskLogXml);
        var taskData = taskLog.First();
        if (taskData.TaskInstances != null && taskData.TaskInstances.Count > 0)
        {
          var taskInstance = taskData.TaskInstances.First();
          try
          {
            foreach (var attachment in taskInstance.AttachmentsFileNameAndSize)
            {
              if (ct.IsCancellationRequested)
              {
                settings.Callback(ReportGenerateState.CanceledByUser, PQZStatus.OK, 0);
                DeleteTask(settings.ServerKey, taskID);
                return;
              }

              settings.Callback(ReportGenerateState.Downloading, PQZStatus.OK, 0);
              // Each attachment's Key is passed to the download service, and its Value becomes the
              // key in settings.Streams below.
              var downloadResult = await _downloadService.DownloadTaskAttachment(settings.ServerKey, attachment.Key, attachment.Value, taskInstance.ResultID.Value, taskID, ct, (p, ps) => 
              {
                // Only OK progress is forwarded to settings.Callback. With an OK status, a
                // progress of 100 or more maps to FinishToDownloadSuccessfully and anything lower
                // maps to Downloading. For every other status the lambda returns before calling
                // back.
                ReportGenerateState state;
                if (ps == PQZStatus.OK)
                {
                  state = p >= 100d ? ReportGenerateState.FinishToDownloadSuccessfully : ReportGenerateState.Downloading;
                }
                else
                {
                  if (ps == PQZStatus.SystemCommon_Aborted)
                  {
                    state = ReportGenerateState.CanceledByUser;
                    return;
                  }
                  else
                  {
                    state = ReportGenerateState.FailedToDownload;
                    return;
                  }
                }
                settings.Callback(state, ps, p);
              });
              // A failed download leaves no entry for that attachment, and the loop goes on to the
              // next one.
              if (downloadResult.Item2 == PQZStatus.OK)
              {
                settings.Streams[attachment.Value] = downloadResult.Item1;
              }
            }
          }
          catch(Exception ex)
          {
            UILoggerUtils.LogException(ex, false);
          }
          finally
          {
            DeleteTask(settings.ServerKey, taskID);
          }
        }
        else
        {
          // A log with no task instances means there is nothing to download, so the report is
          // failed and the task deleted.
          settings.Callback(ReportGenerateState.FailedToCreateReport, PQZStatus.Unknown, 0);
          DeleteTask(settings.ServerKey, taskID);
          return;
        }
      }
      catch (Exception ex)
      {
        settings.Callback(ReportGenerateState.FailedToCreateReport, PQZStatus.Unknown, 0);
        DeleteTask(settings.ServerKey, taskID);
        UILoggerUtils.LogException(ex, false);
      }
    }

    #endregion // Public Methods
    #region Ctor

    /// <summary>
    /// MEF supplies the dependencies through this constructor; the event aggregator is accepted but
    /// not stored.
    /// </summary>
    [ImportingConstructor]
    public PQService(IEventAggregator eventAggregator, ICommunicationService communicationService, ILoggerFacade logger, IDataService dataService, IDownloadService downloadService)
    {
      _dataService = dataService;
      _logger = logger;
      _communicationService = communicationService;
      _downloadService = downloadService;
    }

    #endregion //Ctor

    #region Protected Methods
    /// <summary>
    /// Gathers the events and compliance results for one component, in a fixed order of requests.
    /// Server, connection, component and database checks return early with specific statuses.
    /// Event-type data is fetched first, to filter the events, and then the events themselves.
    /// Compliance codes configured on the component each get an evaluation-window request, and the
    /// usable windows drive the final summary request. Failures after the events stage are stored
    /// on pqData.Compliances while the overall result stays OK, so callers must check both
    /// statuses. Cancellation is checked between steps and returns SystemCommon_Aborted; the token
    /// is not passed to the requests.
    /// </summary>
    public async Task<FENROBEXResultStatusPair<PQData>> GetPQData(ComplianceRequestParametersObject parameters)
    {
      PQZStatus overallStatus = PQZStatus.Unknown;
      var server = _dataService.GetServer(parameters.ServerKey);

      if (server == null)
      {
        return new FENROBEXResultStatusPair<PQData>(null, PQZStatus.Server_KeyNotFound);
      }

      if (server.ConnectionState != ConnectionState.LoggedIn)
      {
        return new FENROBEXResultStatusPair<PQData>(null, PQZStatus.Server_NotConnected);
      }

      FENROBEX.Client.Infrastructers.Data.Component cmp;

      if (!server.TryGetComponent(parameters.Component, out cmp))
      {
        return new FENROBEXResultStatusPair<PQData>(null, PQZStatus.Unknown);
      }

      // Only NotConfigured, Uninitialized and Corrupted stop the call; other values, or no value
      // at all, continue.
      if (cmp.DataBaseStatus.HasValue)
      {
        switch (cmp.DataBaseStatus.Value)
        {
          case DataBaseStatus.NotConfigured:
            return new FENROBEXResultStatusPair<PQData>(null, PQZStatus.PQModule_GetPQData_ComponentNotConfigured);

          case DataBaseStatus.Uninitialized:
            return new FENROBEXResultStatusPair<PQData>(null, PQZStatus.PQModule_GetPQData_Uninitialised);

          case DataBaseStatus.Corrupted:
            return new FENROBEXResultStatusPair<PQData>(null, PQZStatus.PQModule_GetPQData_Corrupted);
        }
      }

      PQData pqData = new PQData();
      // Once set to OK here, this is the status of the final successful return.
      overallStatus = PQZStatus.OK;

      //get events types that are configured for this component
      var eventsTypeConfiguration = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CONFIGURED_CONST_EVENTS_CLASSIFICATIONS);

      //create a request and get all events as instant config - obviously not the real recomended, but as there should not be too many
      // will start with this. can be optimized later
      GetInstantConfigurationRecord req1 = new GetInstantConfigurationRecord(null
          , new List<ConfigurationParameterBase>() { eventsTypeConfiguration });
      // req1 has a null object ID and asks for the server-wide event classes; req2 asks this
      // component for its supported columns. Both travel in one request.
      GetInstantConfigurationRecord req2 = new GetInstantConfigurationRecord(cmp.ID
          , new List<ConfigurationParameterBase>() { StandardConfigurationMapping.Instance[StandardConfigurationEnum.OBJECT_SUPPORTED_COLUMNS] });

      FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
      req.AddRecord(req1);
      req.AddRecord(req2);

      var respEvents = await _communicationService.RequestAsync(req, server.RootServer.URL);

      Dictionary<Guid, HashSet<EventClass>> eventsTypeSupportedByComponent = null;
      HashSet<EventClass> eventsTypeSupportedByServer = null;
      Dictionary<Guid, HashSet<uint>> NetworksSupportedTagsEvent = null;

      // If this request fails, all three lookup tables stay null and are passed as null to the
      // event filter.
      if (respEvents.ResponseStatus == PQZStatus.OK)
      {
         NetworksSupportedTagsEvent = InvestigationUtils.GetEventsTypesSupportedByComponent(respEvents.Response.GetRecords(),
                                                                                            out eventsTypeSupportedByComponent, out eventsTypeSupportedByServer);
      }

      if (parameters.Token.IsCancellationRequested)
      {
        return FENROBEXResultStatusPair<PQData>.GetErrorResult(PQZStatus.SystemCommon_Aborted);
      }

      // CreateEventRequest sends its own request for the electrical map before it returns the
      // events request.
      var eventsReq = await CreateEventRequest(parameters, cmp, server);

      var eventsResp = await _communicationService.RequestAsync(eventsReq, server.RootServer.URL);

      if (parameters.Token.IsCancellationRequested)
      {
        return FENROBEXResultStatusPair<PQData>.GetErrorResult(PQZStatus.SystemCommon_Aborted);
      }

      // A transport failure of the events request is recorded on Events here.
      if (eventsResp.ResponseStatus != PQZStatus.OK)
      {
        pqData.Events = new FENROBEXResultStatusPair<IEnumerable<PQEvent>>(null, eventsResp.ResponseStatus);
      }

      try
      {
        // ParseEventResponse sets Events from the first response record; any exception here
        // discards everything gathered and returns Unknown.
        ParseEventResponse(pqData, eventsResp.Response, NetworksSupportedTagsEvent, eventsTypeSupportedByComponent, eventsTypeSupportedByServer);
      }
      catch (Exception ex)
      {
        UILoggerUtils.LogException(ex, false);
        return new FENROBEXResultStatusPair<PQData>(null, PQZStatus.Unknown);
      }

      if (parameters.Token.IsCancellationRequested)
      {
        return FENROBEXResultStatusPair<PQData>.GetErrorResult(PQZStatus.SystemCommon_Aborted);
      }

      //Check if there are compliance configured for this component
      var complianceConfiguration = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.COMPLIANCE_SUMMARY_CODES);

      // The `as` cast yields null when the value is not a list of strings, and
      // HasRunningCompliances treats null as no compliances.
      var compliancesPerComponent = cmp.GetConfigurationValue(complianceConfiguration).ConfigurationValue as FENROBEXValue<ListValuesContainer<string>>;

      // With no usable compliance code, the events are still returned, with OK overall and
      // NoCompliances on Compliances.
      if (!HasRunningCompliances(compliancesPerComponent))
      {
        pqData.Compliances = new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, ComplianceContainer>>>(null, PQZStatus.PQModule_Investigation_NoCompliances);
        return new FENROBEXResultStatusPair<PQData>(pqData, PQZStatus.OK);
      }

      //Create compliance request of the window time

      Dictionary<int, string> indexToCompliance = new Dictionary<int, string>();

      // Fills indexToCompliance so that each answer index can be matched to the code that was
      // asked at that index.
      var complianceEvaluationPeriodRequest = BuildEvaluationPeriodComplianceRequest(cmp, compliancesPerComponent, indexToCompliance, server);

      if (parameters.Token.IsCancellationRequested)
      {
        return FENROBEXResultStatusPair<PQData>.GetErrorResult(PQZStatus.SystemCommon_Aborted);
      }

      var complianceEvaluationPeriodResponse = await _communicationService.RequestAsync(complianceEvaluationPeriodRequest, server.RootServer.URL);

      if (parameters.Token.IsCancellationRequested)
      {
        return FENROBEXResultStatusPair<PQData>.GetErrorResult(PQZStatus.SystemCommon_Aborted);
      }

      if (complianceEvaluationPeriodResponse.ResponseStatus != PQZStatus.OK)
      {
        pqData.Compliances = new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, ComplianceContainer>>>(null, complianceEvaluationPeriodResponse.ResponseStatus);
        return new FENROBEXResultStatusPair<PQData>(pqData, PQZStatus.OK);
      }

      //if there is only one response and it is failure - probably it is due to PQCom, which does not support it
      if (complianceEvaluationPeriodResponse.Response.RecordsCount == 1)
      {
        // A lone ErrorRecord is taken as the server refusing the whole request; with several
        // records, error answers are skipped one by one in BuildComplianceRequest.
        FENROBEXRecordBase evaluationPeriodErrorRecord = complianceEvaluationPeriodResponse.Response.GetRecord(0);
        if (evaluationPeriodErrorRecord is ErrorRecord)
        {
          ErrorRecord er = evaluationPeriodErrorRecord as ErrorRecord;
          pqData.Compliances = new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, ComplianceContainer>>>(null, er.Status);
          return new FENROBEXResultStatusPair<PQData>(pqData, PQZStatus.OK);
        }
      }

      // Filled by CreatePQRequest with one entry per summary record, keyed by the record's
      // position in complianceReq; ParseRecord reads it by answer position.
      Dictionary<int, ComplianceSettings> indexToComplianceSettingsMap = new Dictionary<int, ComplianceSettings>();
      ///////////Create actual compliance request
      FENROBEXRequest complianceReq = null;
      try
      {
        complianceReq = BuildComplianceRequest(parameters, server, indexToCompliance, complianceEvaluationPeriodResponse, ref indexToComplianceSettingsMap);
      }
      catch (Exception ex)
      {
        UILoggerUtils.LogException(ex, false);
        return new FENROBEXResultStatusPair<PQData>(null, PQZStatus.Unknown);
      }

      //did not ask for anything
      if (complianceReq.RecordsCount == 0)
      {
        // This happens when no evaluation-window answer was OK with a mapped code, so there is
        // nothing to ask for.
        pqData.Compliances = new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, ComplianceContainer>>>(null, PQZStatus.PQModule_Investigation_NoCompliances);
        return new FENROBEXResultStatusPair<PQData>(pqData, PQZStatus.OK);
      }


      if (parameters.Token.IsCancellationRequested)
      {
        return FENROBEXResultStatusPair<PQData>.GetErrorResult(PQZStatus.SystemCommon_Aborted);
      }

      // The summary request is given 15 minutes, far more than the other calls in this method.
      var complianceSummariesResponse = await _communicationService.RequestAsync(complianceReq, server.RootServer.URL, timeout: TimeSpan.FromMinutes(15));

      if (parameters.Token.IsCancellationRequested)
      {
        return FENROBEXResultStatusPair<PQData>.GetErrorResult(PQZStatus.SystemCommon_Aborted);
      }

      // Keyed by compliance code, so several answers for the same code merge into one entry.
      Dictionary<string, ObjectConfigurationContainer<string, ComplianceContainer>> fullComplianceMap = new Dictionary<string, ObjectConfigurationContainer<string, ComplianceContainer>>();

      if (complianceSummariesResponse.ResponseStatus != PQZStatus.OK)
      {
        pqData.Compliances = new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, ComplianceContainer>>>(null, complianceSummariesResponse.ResponseStatus);
        return new FENROBEXResultStatusPair<PQData>(pqData, PQZStatus.OK);
      }

      try
      {
        if (parameters.Token.IsCancellationRequested)
        {
          return FENROBEXResultStatusPair<PQData>.GetErrorResult(PQZStatus.SystemCommon_Aborted);
        }

        // The answer index has to match the request index, so answers are numbered in the order
        // GetRecords returns them.
        int cmpSummaryIndex = 0;
        foreach (var answer in complianceSummariesResponse.Response.GetRecords())
        {
          ParseRecord(indexToComplianceSettingsMap, fullComplianceMap, cmpSummaryIndex, answer);
          cmpSummaryIndex++;
        }
      }
      catch(Exception ex)
      {
        UILoggerUtils.LogException(ex, false);
        return new FENROBEXResultStatusPair<PQData>(null, PQZStatus.Unknown);
      }

      if (parameters.Token.IsCancellationRequested)
      {
        return FENROBEXResultStatusPair<PQData>.GetErrorResult(PQZStatus.SystemCommon_Aborted);
      }

      // The order of compliances in the result follows the dictionary's enumeration order.
      pqData.Compliances = new FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, ComplianceContainer>>>(fullComplianceMap.Values, PQZStatus.OK);

      return new FENROBEXResultStatusPair<PQData>(pqData, overallStatus);
    }

    /// <summary>
    /// Builds, for each object that reported supported columns, the set of event classes those
    /// columns map to. A record with no ObjectID supplies the tag-to-class table, and records with
    /// an ObjectID supply their tag sets. The conversion runs only after all records are read, so
    /// record order does not matter. For example, tags {5, 7} with the table {5 → X} become
    /// {(uint)X}, and tag 7 is dropped. A non-OK response returns null.
    /// </summary>
    private Dictionary<Guid, HashSet<uint>> ParseEventsTypesSupportedByComponent(FENROBEXResultStatusPair<FENROBEXResponse> res)
    {
      if (res.ResponseStatus != PQZStatus.OK)
      {
        return null;
      }

      Dictionary<Guid, HashSet<uint>> result = new Dictionary<Guid, HashSet<uint>>();
      Dictionary<int, EventClass> tagToEventClass = new Dictionary<int, EventClass>();

      var records = res.Response.GetRecords();

      foreach (var @record in records)
      {
        if (@record is InstantConfigurationRecord)
        {
          InstantConfigurationRecord ir = @record as InstantConfigurationRecord;
          if (!ir.ObjectID.HasValue)
          {
            ListValuesContainer<string> supportedEventsClassesListValuesContainer;
            if (ir.Configuration.TryGetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.CONFIGURED_CONST_EVENTS_CLASSIFICATIONS, out supportedEventsClassesListValuesContainer))
            {
              foreach (var eventData in EventsDataUtility.ParseEventsCodeAndNames(supportedEventsClassesListValuesContainer))
              {
                // If a tag appears more than once, the last class listed for it wins.
                tagToEventClass[eventData.Item1] = eventData.Item3;
              }
            }
          }
          else
          {
            ListValuesContainer<uint> eventTagListValuesContainer;
            if (ir.Configuration.TryGetConfigurationValue<ListValuesContainer<uint>>(StandardConfigurationEnum.OBJECT_SUPPORTED_COLUMNS, out eventTagListValuesContainer))
            {
              result[@record.ObjectID.Value] = new HashSet<uint>(eventTagListValuesContainer);
            }
          }
        }
      }

      // The keys are copied first, so reassigning entries inside the loop does not enumerate the
      // live key collection.
      foreach (var networkId in result.Keys.ToList())
      {
        var networkTags = result[networkId];
        var networkClasses = new HashSet<uint>();
        foreach (var tag in networkTags)
        {
          EventClass @class;
          if (tagToEventClass.TryGetValue((int)tag, out @class))
          {
            networkClasses.Add((uint)@class);
          }
        }
        result[networkId] = networkClasses;
      }

      return result;
    }

    /// <summary>
    /// Walks the evaluation-window answers by index. For each OK OperationResponseRecord whose
    /// index has a compliance code, it appends summary records through CreatePQRequest.
    /// recordCounter is the position of the next summary record and is passed by ref, so
    /// CreatePQRequest can advance it; the loop then adds one. Error answers and unmapped indexes
    /// add nothing, so the summary request can have fewer records than the window request.
    /// </summary>
    private static FENROBEXRequest BuildComplianceRequest(ComplianceRequestParametersObject parameters, Server server, Dictionary<int, string> indexToCompliance, FENROBEXResultStatusPair<FENROBEXResponse> evaluationPeriodResponse, ref Dictionary<int, ComplianceSettings> complianceMap)
    {
      FENROBEXRequest complianceScoresRequest = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

      int recordCounter = 0;

      PQZTimeSpan utf = LocalizationSettings.Instance.UtcOffset.GetUtcOffset(parameters.Start);

      // Local times are converted to UTC with the single offset taken at Start. For example, 12:00
      // local with a +2 h offset becomes 10:00 UTC, and End uses that same +2 h.
      DateTime utcStart = parameters.Start - utf.TimeSpanDateTimeFormat;
      DateTime utcEnd = parameters.End - utf.TimeSpanDateTimeFormat;

      for (int i = 0; i < evaluationPeriodResponse.Response.RecordsCount; i++)
      {
        var record = evaluationPeriodResponse.Response.GetRecord(i);

        if (record is OperationResponseRecord)
        {
          var res = record as OperationResponseRecord;

          if (res.Status == PQZStatus.OK)
          {

            string code;
            if (indexToCompliance.TryGetValue(i, out code))
            {
              CreatePQRequest(parameters.Component, parameters.Network, parameters.Feeder, utcStart, utcEnd, complianceScoresRequest,
                              complianceMap, ref recordCounter, res, code);
              recordCounter++;
            }
          }
        }
      }

      return complianceScoresRequest;
    }

    /// <summary>
    /// Adds one GetDefinitionWindow record per configured code, in list order, and records index i
    /// → code. Entries such as "Auto" or "NoValue" get a record too, because HasRunningCompliances
    /// only requires one real code.
    /// </summary>
    private FENROBEXRequest BuildEvaluationPeriodComplianceRequest(FENROBEX.Client.Infrastructers.Data.Component cmp, FENROBEXValue<ListValuesContainer<string>> compliancesPerComponent, Dictionary<int, string> indexToCompliance, Server server)
    {
      FENROBEXRequest evaluationsRequest = new FENROBEXRequest(Guid.NewGuid(), server.SessionID);
      int counter = 0;
      //We would be able to identify the answers corresponding the compliance codes, but will have to parse ourselves
      foreach (string complianceCode in compliancesPerComponent.Value)
      {
        indexToCompliance[counter] = complianceCode;

        // see PQCom Compliance_ListenerCore.Run for the request structure
        ConfigurationParameterAndValueContainer configuration = new ConfigurationParameterAndValueContainer();
        configuration.AddParamWithValue(StandardConfigurationEnum.COMPLIANCE_SUMMARY_CODE, complianceCode);
        OperationRequestRecord orr = new OperationRequestRecord(cmp.ID, OperationType.GetDefinitionWindow, configuration);
        // The counter is increased after the map entry is written, so each index names the
        // position of its own record.
        counter++;
        evaluationsRequest.AddRecord(orr);
      }
      return evaluationsRequest;
    }

    /// <summary>
    /// Reads only the first record of the events response. An ErrorRecord or a non-OK EventsRecord
    /// sets that status with no events. An OK EventsRecord keeps only the events that suit the
    /// current calculation mode; any record of another type gives Unknown.
    /// </summary>
    private static void ParseEventResponse(PQData pqResponse, FENROBEXResponse eventRequest,
      Dictionary<Guid, HashSet<uint>> supportedByComponent, Dictionary<Guid, HashSet<EventClass>> fetchedFromDevice, HashSet<EventClass> supportedByServerEventClasses)
    {
      FENROBEXRecordBase responseRecord = eventRequest.GetRecord(0);

      if (responseRecord is ErrorRecord)
      {
        ErrorRecord er = responseRecord as ErrorRecord;
        pqResponse.Events = new FENROBEXResultStatusPair<IEnumerable<PQEvent>>(null, er.Status);
        return;
      }
      EventsRecord eventMain = responseRecord as EventsRecord;

      if (eventMain != null)
      {
        if (eventMain.Status != PQZStatus.OK)
        {
          pqResponse.Events = new FENROBEXResultStatusPair<IEnumerable<PQEvent>>(null, eventMain.Status);
          return;
        }
        // The Where and Select are lazy: Count() below runs the filter once, and every later
        // enumeration of Events runs it again. Events that are not PQEvent become null entries.
        IEnumerable<PQEvent> events = eventMain.GetEventsContainer().Where(e => InvestigationUtils.IsEventBelongsForCurrentCalcMode(e, eventMain.ObjectID, supportedByComponent, fetchedFromDevice, supportedByServerEventClasses)).Select(e => e as PQEvent);

        pqResponse.Events = new FENROBEXResultStatusPair<IEnumerable<PQEvent>>(events, eventMain.Status);
        // TotalNumberOfEvents is only set on this success path.
        pqResponse.TotalNumberOfEvents = (uint)(events.Count());
        return;
      }

      pqResponse.Events = new FENROBEXResultStatusPair<IEnumerable<PQEvent>>(null, PQZStatus.Unknown);
    }

    /// <summary>
    /// Returns true when at least one entry differs from a NoValue object, the string "NoValue" and
    /// the string "Auto". For example, ["Auto", "NoValue"] gives false, while ["Auto", "X"] gives
    /// true. A null value or an empty list gives false.
    /// </summary>
    private static bool HasRunningCompliances(FENROBEXValue<ListValuesContainer<string>> compliancesPerComponent)
    {
      var noValue = new NoValue(FENROBEXType.NoValue);
      var noValueString = "NoValue";
      var slidingWindowString = "Auto";
      if (compliancesPerComponent != null && compliancesPerComponent.Value != null && compliancesPerComponent.Value.Count > 0)
      {
        foreach (var item in compliancesPerComponent.Value)
        {
          if (!item.Equals(noValue) && !item.Equals(noValueString) && !item.Equals(slidingWindowString))
          {
            return true;
          }
        }
        return false;
      }
      return false;
    }

    /// <summary>
    /// Builds the events request from two filter groups. The first pairs the PQ class filter with
    /// the selected feeder. The second holds one network filter per network containing that feeder,
    /// plus the same class filter, and is added only when at least one network was found. The time
    /// range is converted to UTC as in BuildComplianceRequest.
    /// </summary>
    private async Task<FENROBEXRequest> CreateEventRequest(ComplianceRequestParametersObject parameters, FENROBEX.Client.Infrastructers.Data.Component cmp, Server server)
    {

      FiltersGroupContainer filterGroups = new FiltersGroupContainer();

      FiltersGroup filterGroup1 = new FiltersGroup();

      // Filter Class levels PQ
      ClassFilter PQEventsFilter = new ClassFilter();

      // The class filter is built from two ranges and two single classes; the same instance is
      // shared by both groups.
      PQEventsFilter.AddMinMaxValues((UInt16)EventClass.AgingHarmonicCharacteristicChangeBegin, (UInt16)30989);
      PQEventsFilter.AddMinMaxValues((UInt16)30991, (UInt16)30999);
      PQEventsFilter.AddSingleValue(EventClass.SlowPQEvent);
      PQEventsFilter.AddSingleValue(EventClass.FastPQEvent);
      filterGroup1.AddFilter(PQEventsFilter);

      // Filter by Feeder
      FeederFilter filterByComponent = new FeederFilter();
      filterByComponent.AddFeeder(parameters.Feeder);

      filterGroup1.AddFilter(filterByComponent);

      FiltersGroup filterGroup2 = new FiltersGroup();

      // Awaits a separate request for the electrical map, so building the events request costs one
      // round trip.
      await SearchForNetworkFilters(parameters, cmp, filterGroup2, server);

      filterGroups.AddFilterGroup(filterGroup1);

      if (filterGroup2.FiltersCount > 0)
      {
        filterGroup2.AddFilter(PQEventsFilter);
        filterGroups.AddFilterGroup(filterGroup2);
      }

      PQZTimeSpan utf = LocalizationSettings.Instance.UtcOffset.GetUtcOffset(parameters.Start);

      DateTime utcStart = parameters.Start - utf.TimeSpanDateTimeFormat;
      DateTime utcEnd = parameters.End - utf.TimeSpanDateTimeFormat;

      var req2 = new GetEventsRecord(cmp.ID, new PQZDateTime(utcStart).TicksTelroLor, new PQZDateTime(utcEnd).TicksTelroLor
                                  , EventRequestTypeEnum.ClassesOnly //In this type of query, we also ask to get all the list of events meeting the criteria. We later check how many nested events there are.
                                  , (uint)parameters.MaxNumberOfEvents, LimitTypeEnum.NumberOfRecords, SegmentationTypeEnum.Latest, filterGroups);

      FENROBEXRequest compReq = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
      compReq.AddRecord(req2);

      return compReq;
    }

    /// <summary>
    /// Asks the component for its SYSTEM_ELECTRICAL_MAP and adds a NetworkFilter to the group
    /// passed in for every network whose feeder list contains parameters.Feeder. A failed request,
    /// a record of another type, a missing key or a parse exception all add nothing, so the caller
    /// leaves the second group out.
    /// </summary>
    private async Task SearchForNetworkFilters(ComplianceRequestParametersObject parameters, FENROBEX.Client.Infrastructers.Data.Component cmp, FiltersGroup filterGroup1, Server server)
    {
      var req1 = new GetInstantConfigurationRecord(cmp.ID, new List<ConfigurationParameterBase>() { StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SYSTEM_ELECTRICAL_MAP) });
      FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.SessionID);
      req.AddRecord(req1);

      var resp = await _communicationService.RequestAsync(req, server.RootServer.URL);

      if(resp.ResponseStatus == PQZStatus.OK)
      {
        InstantConfigurationRecord ic = resp.Response.GetRecord(0) as InstantConfigurationRecord;

        if (ic != null)
        {
          string map;
          if (ic.Configuration.TryGetConfigurationValue<string>(StandardConfigurationEnum.SYSTEM_ELECTRICAL_MAP, out map))
          {
            try
            {

              Dictionary<uint, TopologyEnum> networkNodeType;
              Dictionary<uint, List<uint>> networkFeedersMap;
              List<uint> freeFeeders;
              Dictionary<ChannelTypeEnum, List<uint>> channelFreeSag;
              Dictionary<uint, TagConfigEnum> tagTypes;
              Dictionary<uint, string> tagNames;
              Dictionary<uint, string> tagsLongNames;
              Dictionary<uint, string> feedersLongNames;
              Dictionary<uint, UnitBase> tagsUnits;
              HashSet<uint> releventFeederIDs;

              // Only networkFeedersMap is used here; the other out values are needed to satisfy
              // the reader's signature.
              XMLSystemElectricalMappingUtils.ReadNetworksWithFeedersMap(map, out networkNodeType, out networkFeedersMap, out freeFeeders,
                                              out channelFreeSag, out tagTypes, out tagNames, out tagsLongNames, out feedersLongNames,
                                              out tagsUnits, out releventFeederIDs);

              // For example, a map {1: [3, 4], 2: [4]} with feeder 4 adds two filters, one for
              // network 1 and one for network 2.
              foreach (var kvp in networkFeedersMap)
              {
                if (kvp.Value.Contains(parameters.Feeder))
                {
                  NetworkFilter filterByNetwork = new NetworkFilter();
                  filterByNetwork.AddNetwork(kvp.Key);
                  filterGroup1.AddFilter(filterByNetwork);
                }
              }
            }
            catch (Exception)
            {

            }
          }
        }
      }
    }

    /// <summary>
    /// Appends the summary record for one compliance code and records its settings under the
    /// current index. If the PQ module is not synced, or the range is not longer than the server's
    /// change-of-state duration, a GetSlidingWindowSummaryScore record is added with
    /// IsSlidingWindow false. Otherwise a GetPowerQualityEventsSummary record with network and
    /// details is added, with IsSlidingWindow true. As the conditions stand, the two branches
    /// exclude each other, so one record is added per call and the index stays in step with the
    /// caller's counter.
    /// </summary>
    private static int CreatePQRequest(Guid component, uint network, uint feeder, DateTime utcStart, DateTime utcEnd, FENROBEXRequest req, Dictionary<int, ComplianceSettings> complianceMap, ref int complanceRecordIndex, OperationResponseRecord rr, string code)
    {
      // CHANGE_OF_STATE_TIME comes from the evaluation-window answer and is used as the duration
      // the range is compared against.
      long changeState = rr.OperationConfigurationResult.GetConfigurationValue<long>(StandardConfigurationEnum.CHANGE_OF_STATE_TIME);
      bool hasToGetPQSummaries = HasToGetPQSummaries(utcStart, utcEnd, changeState) && FENROBEXClientWorkspace.Instance.SynchronizePQModule;
      ConfigurationParameterAndValueContainer content = new ConfigurationParameterAndValueContainer();
      OperationRequestRecord newRr = null;
      bool addedSummaryRequest = false;
      if (!FENROBEXClientWorkspace.Instance.SynchronizePQModule || !hasToGetPQSummaries) //add only summary records
      {
        addedSummaryRequest = true;
        complianceMap[complanceRecordIndex] = new ComplianceSettings(code, false, hasToGetPQSummaries);
        content.AddParamWithValue(StandardConfigurationEnum.SLIDING_WINDOW_START_TIME, new PQZDateTime(utcStart));
        content.AddParamWithValue(StandardConfigurationEnum.SLIDING_WINDOW_END_TIME, new PQZDateTime(utcEnd));
        content.AddParamWithValue(StandardConfigurationEnum.COMPLIANCE_SUMMARY_CODE, code);
        content.AddParamWithValue(StandardConfigurationEnum.STD_FEEDER, feeder);
        content.AddParamWithValue(StandardConfigurationEnum.IS_PQM_SYNCED, FENROBEXClientWorkspace.Instance.SynchronizePQModule);
        newRr = new OperationRequestRecord(component, OperationType.GetSlidingWindowSummaryScore, content);
        req.AddRecord(newRr);
      }
      //too much time slots to get the PQ data
      if (hasToGetPQSummaries)
      {
        if (addedSummaryRequest)
        {
          complanceRecordIndex = complanceRecordIndex + 1;
        }
        complianceMap[complanceRecordIndex] = new ComplianceSettings(code, true, hasToGetPQSummaries);
        content = new ConfigurationParameterAndValueContainer();
        content.AddParamWithValue(StandardConfigurationEnum.SLIDING_WINDOW_START_TIME, new PQZDateTime(utcStart));
        content.AddParamWithValue(StandardConfigurationEnum.SLIDING_WINDOW_END_TIME, new PQZDateTime(utcEnd));
        content.AddParamWithValue(StandardConfigurationEnum.COMPLIANCE_SUMMARY_CODE, code);
        content.AddParamWithValue(StandardConfigurationEnum.STD_NETWORK, network);
        content.AddParamWithValue(StandardConfigurationEnum.STD_FEEDER, feeder);
        content.AddParamWithValue(StandardConfigurationEnum.SLIDING_WINDOW_PQE_SUMMARY_IN_DETAILS, true);
        newRr = new OperationRequestRecord(component, OperationType.GetPowerQualityEventsSummary, content);
        req.AddRecord(newRr);
      }

      return complanceRecordIndex;
    }

    /// <summary>
    /// The comparison is strict, so a range exactly equal to the duration returns false. For
    /// example, a two-day range against a one-day duration returns true.
    /// </summary>
    private static bool HasToGetPQSummaries(DateTime utcStart, DateTime utcEnd, long duration)
    {
      PQZTimeSpan durationSpan = new PQZTimeSpan(duration);

      PQZTimeSpan selectedRangeTS = PQZTimeSpan.FromSeconds((utcEnd - utcStart).TotalSeconds);

      return selectedRangeTS > durationSpan;
    }
    /// <summary>
    /// Merges one summary answer into the map, using the settings stored at the same index; an
    /// index with no settings is ignored. ErrorRecords and non-OK answers set the status on the
    /// code's entry. An OK regular answer parses the full summary, or the chapters when
    /// ACTUAL_VALUE is missing. An OK sliding-window answer parses the chapters and marks the
    /// compliance invalid when they hold no parameters.
    /// </summary>
    private static void ParseRecord(Dictionary<int, ComplianceSettings> indexToCompliance, Dictionary<string, ObjectConfigurationContainer<string, ComplianceContainer>> complianceMap, int index, FENROBEXRecordBase @record)
    {
      ComplianceSettings complianceSettings;
      if (indexToCompliance.TryGetValue(index, out complianceSettings))
      {
        if (@record is ErrorRecord)
        {
          ErrorRecord er = @record as ErrorRecord;
          // A regular summary error replaces any entry already held for the code.
          if (!complianceSettings.IsSlidingWindow) //regular compliance summary
          {
            complianceMap[complianceSettings.CompliaceCode] = new ObjectConfigurationContainer<string, ComplianceContainer>(complianceSettings.CompliaceCode, er.Status, null);

          }
          else //if there is error at one of these - setting error status, otherwise, if there is no error the PQEvents, then this container would be null!!
          {
            // An entry added by an earlier record gets the error status. If no earlier record
            // added one, a new entry is created with the error status.
            if (complianceMap.ContainsKey(complianceSettings.CompliaceCode))
            {
              complianceMap[complianceSettings.CompliaceCode].Status = er.Status;
            }
            else
            {
              complianceMap[complianceSettings.CompliaceCode] = new ObjectConfigurationContainer<string, ComplianceContainer>(complianceSettings.CompliaceCode, er.Status, null);
            }
          }
        }
        else if (@record is OperationResponseRecord)
        {
          OperationResponseRecord res = @record as OperationResponseRecord;
          if (res.Status == PQZStatus.OK)
          {
            if (!complianceSettings.IsSlidingWindow) //regular compliance summary
            {
              ComplianceContainer cc;
              // The value read here is overwritten by the TryGet below, which is what decides the
              // branch.
              ListValuesContainer<string> actualValue = res.OperationConfigurationResult.GetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.ACTUAL_VALUE);

              if (res.OperationConfigurationResult.TryGetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.ACTUAL_VALUE, out actualValue))
              {
                string taskCode = string.Empty;
                if (!res.OperationConfigurationResult.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_CODE, out taskCode))
                {
                  taskCode = "NoTask";
                }
                string taskVersion = string.Empty;
                if (!res.OperationConfigurationResult.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_VERSION, out taskVersion))
                {
                  taskVersion = "1.0.0.0";
                }
                ComplianceSummary sum = null;
                try
                {
                  sum = PowerQualityUtility.ParseComplianceFullSummaryString(actualValue.First());
                  // The container is named after the parsed compliance name, while the map stays
                  // keyed by the requested code.
                  cc = new ComplianceContainer(sum.ComplianceName);
                  cc.TaskCode = taskCode;
                  cc.TaskVersion = taskVersion;
                  cc.OverallCompliance = sum;

                  // The map entry is written only after parsing succeeds, so a parse exception
                  // leaves this code out of the results unless an earlier answer added it.
                  complianceMap[complianceSettings.CompliaceCode] = new ObjectConfigurationContainer<string, ComplianceContainer>(complianceSettings.CompliaceCode, PQZStatus.OK, cc);

                  ListValuesContainer<uint> flaggedEventsIDs;

                  if (res.OperationConfigurationResult.TryGetConfigurationValue<ListValuesContainer<uint>>(StandardConfigurationEnum.EVENT_CONFIG_IDS, out flaggedEventsIDs))
                  {
                    cc.FlaggedEventsIDs = new List<uint>(flaggedEventsIDs);
                  }

                  // Taken from the settings recorded by CreatePQRequest for this index.
                  cc.TimeRangeLongerThanEvaluationPeriod = complianceSettings.TimeRangeIsLongerThanEvaluationWindow;

                }
                catch (Exception ex)
                {
                  UILoggerUtils.LogException(ex, false);
                }
              }
              else //compliance is NAN
              {
                try
                {
                  ListValuesContainer<string> expected = res.OperationConfigurationResult.GetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.EXPECTED_VALUE);
                  if (expected != null)
                  {
                    List<ComplianceSummary> slidingWindowSummaries = new List<ComplianceSummary>();

                    // Each chapter string is parsed on its own; bad strings are logged and
                    // skipped, so the list can be shorter than the input.
                    foreach (string actual in expected)
                    {
                      try
                      {
                        ComplianceSummary sum = PowerQualityUtility.ParseComplianceOnlyChapterString(actual);
                        slidingWindowSummaries.Add(sum);
                      }
                      catch (Exception ex)
                      {
                        UILoggerUtils.LogException(ex, false);
                      }
                    }
                    if (!complianceMap.ContainsKey(complianceSettings.CompliaceCode))
                    {
                      // An existing entry is kept and only its SlidingWindowSummaries is replaced.
                      complianceMap[complianceSettings.CompliaceCode] = new ObjectConfigurationContainer<string, ComplianceContainer>(complianceSettings.CompliaceCode, PQZStatus.OK, new ComplianceContainer(complianceSettings.CompliaceCode));
                    }
                    complianceMap[complianceSettings.CompliaceCode].Configuration.SlidingWindowSummaries = slidingWindowSummaries;
                  }
                }
                catch (Exception)
                {

                }
              }
            }
            else //sliding window summary
            {
              try
              {
                ListValuesContainer<string> expected = res.OperationConfigurationResult.GetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.EXPECTED_VALUE);
                string taskCode = string.Empty;
                if (!res.OperationConfigurationResult.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_CODE, out taskCode))
                {
                  taskCode = "NoTask";
                }
                string taskVersion = string.Empty;
                if (!res.OperationConfigurationResult.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_VERSION, out taskVersion))
                {
                  taskVersion = "1.0.0.0";
                }
                if (expected != null)
                {
                  List<ComplianceSummary> slidingWindowSummaries = new List<ComplianceSummary>();

                  foreach (string actual in expected)
                  {
                    try
                    {
                      ComplianceSummary sum = PowerQualityUtility.ParseComplianceOnlyChapterString(actual);
                      slidingWindowSummaries.Add(sum);
                    }
                    catch (Exception ex)
                    {
                      UILoggerUtils.LogException(ex, false);
                    }
                  }
                  if (!complianceMap.ContainsKey(complianceSettings.CompliaceCode))
                  {
                    // A new entry gets the task code and version; an existing entry keeps its own.
                    complianceMap[complianceSettings.CompliaceCode] = new ObjectConfigurationContainer<string, ComplianceContainer>(complianceSettings.CompliaceCode, PQZStatus.OK, new ComplianceContainer(complianceSettings.CompliaceCode) { TaskCode = taskCode, TaskVersion = taskVersion });
                  }
                  complianceMap[complianceSettings.CompliaceCode].Configuration.SlidingWindowSummaries = slidingWindowSummaries;
                  complianceMap[complianceSettings.CompliaceCode].Configuration.TimeRangeLongerThanEvaluationPeriod = complianceSettings.TimeRangeIsLongerThanEvaluationWindow;
                  if (slidingWindowSummaries.Count > 0 )
                  {
                    if (slidingWindowSummaries.First().ParamsSummaryList == null  ||
                        slidingWindowSummaries.First().ParamsSummaryList.Count == 0) //we need params, if there is no params - this is invalid compliance.
                    {
                      complianceMap[complianceSettings.CompliaceCode].Status = PQZStatus.PQModule_Investigation_InvalidCompliance;
                    }
                  }
                  else
                  {
                    // A sliding-window answer with no parseable chapters is also marked invalid.
                    complianceMap[complianceSettings.CompliaceCode].Status = PQZStatus.PQModule_Investigation_InvalidCompliance;
                  }
                }
              }
              catch (Exception ex)
              {
                UILoggerUtils.LogException(ex, false);
              }
            }
          }
          else
          {
            // A non-OK operation replaces the entry with that status and no data, whatever kind of
            // record was asked for.
            complianceMap[complianceSettings.CompliaceCode] = new ObjectConfigurationContainer<string, ComplianceContainer>(complianceSettings.CompliaceCode, res.Status, null);
          }

        }
        else
        {
          // Any record that is neither an error nor an operation response is stored as Unknown.
          complianceMap[complianceSettings.CompliaceCode] = new ObjectConfigurationContainer<string, ComplianceContainer>(complianceSettings.CompliaceCode, PQZStatus.Unknown, null);

        }
      }
    }

    /// <summary>
    /// Builds the single-compliance summary record used by the two public summary methods. The
    /// start and end are sent as given, with no UTC conversion, and include the network but not
    /// IS_PQM_SYNCED, unlike the summary branch of CreatePQRequest.
    /// </summary>
    private static OperationRequestRecord CreateRunningComplianceRequest(Guid component, string code, PQZDateTime start, PQZDateTime end, uint network,
                               uint feeder)
    {
      ConfigurationParameterAndValueContainer content = new ConfigurationParameterAndValueContainer();
      content.AddParamWithValue(StandardConfigurationEnum.SLIDING_WINDOW_START_TIME, start);
      content.AddParamWithValue(StandardConfigurationEnum.SLIDING_WINDOW_END_TIME, end);
      content.AddParamWithValue(StandardConfigurationEnum.COMPLIANCE_SUMMARY_CODE, code);
      content.AddParamWithValue(StandardConfigurationEnum.STD_NETWORK, network);
      content.AddParamWithValue(StandardConfigurationEnum.STD_FEEDER, feeder);
      var newRr = new OperationRequestRecord(component, OperationType.GetSlidingWindowSummaryScore, content);
      return newRr;
    }
    #endregion // protected methods
    #region Old methods
    /// <summary>
    /// Finds the component's data time range in two stages: first the measurement-point data start
    /// and end, then, if either is missing, the passive-events start and end. Each request waits at
    /// most 20 seconds. If both stages lack a full pair the result is NotConfigured, and any
    /// exception gives NotAvailable.
    /// </summary>
    public async Task<FENROBEXResultStatusPair<Tuple<PQZDateTime, PQZDateTime>>> GetAllTimePeriod(ServerCompositeKey serverKey, Guid component)
    {
      try
      {
        var server = _dataService.GetServer(serverKey);

        if (server == null)
        {
          return new FENROBEXResultStatusPair<Tuple<PQZDateTime, PQZDateTime>>(null, PQZStatus.Server_KeyNotFound);
        }

        var configurationDefinition = new List<ConfigurationParameterBase>
        {
            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.COMPONENT_MEASUREMENT_POINT_DATA_START_TIME),
            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.COMPONENT_MEASUREMENT_POINT_DATA_END_TIME)
        };

        FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

        GetInstantConfigurationRecord record = new GetInstantConfigurationRecord(component, configurationDefinition);
        req.AddRecord(record);

        var res = await _communicationService.RequestAsync(req, server.RootServer.URL, CancellationToken.None, TimeSpan.FromSeconds(20));

        if (res.ResponseStatus != PQZStatus.OK)
        {
          return new FENROBEXResultStatusPair<Tuple<PQZDateTime, PQZDateTime>>(null, res.ResponseStatus);
        }

        var recordResult = res.Response.GetRecord(0);

        if (recordResult is ErrorRecord)
        {
          ErrorRecord er = recordResult as ErrorRecord;

          return new FENROBEXResultStatusPair<Tuple<PQZDateTime, PQZDateTime>>(null, er.Status);
        }

        InstantConfigurationRecord ir = recordResult as InstantConfigurationRecord;

        // MaxValue and MinValue mark a missing start or end, so a real value can be told apart by
        // comparison.
        PQZDateTime start = PQZDateTime.MaxValue;
        PQZDateTime end = PQZDateTime.MinValue;

        if (!ir.Configuration.TryGetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.COMPONENT_MEASUREMENT_POINT_DATA_START_TIME, out start))
        {
          start = PQZDateTime.MaxValue;
        }
        if (!ir.Configuration.TryGetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.COMPONENT_MEASUREMENT_POINT_DATA_END_TIME, out end))
        {
          end = PQZDateTime.MinValue;
        }

        // Both ends must be present. A start with no end, for example, falls through to the
        // passive-events stage.
        if (start != PQZDateTime.MaxValue && end != PQZDateTime.MinValue)
        {
          var range = new Tuple<PQZDateTime, PQZDateTime>(start, end);
          return new FENROBEXResultStatusPair<Tuple<PQZDateTime, PQZDateTime>>(range, PQZStatus.OK);
        }
        configurationDefinition = new List<ConfigurationParameterBase>
        {
            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.COMPONENT_PASSIVE_EVENTS_START_TIME),
            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.COMPONENT_PASSIVE_EVENTS_END_TIME)
        };

        req = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

        record = new GetInstantConfigurationRecord(component, configurationDefinition);
        req.AddRecord(record);

        var rr = await _communicationService.RequestAsync(req, server.RootServer.URL, CancellationToken.None, TimeSpan.FromSeconds(20));

        recordResult = (rr.Response).GetRecord(0);

        if (recordResult is ErrorRecord)
        {
          ErrorRecord er = recordResult as ErrorRecord;

          return new FENROBEXResultStatusPair<Tuple<PQZDateTime, PQZDateTime>>(null, er.Status);
        }

        ir = recordResult as InstantConfigurationRecord;

        if (!ir.Configuration.TryGetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.COMPONENT_PASSIVE_EVENTS_START_TIME, out start))
        {
          start = PQZDateTime.MaxValue;
        }
        if (!ir.Configuration.TryGetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.COMPONENT_PASSIVE_EVENTS_END_TIME, out end))
        {
          end = PQZDateTime.MinValue;
        }

        if (start != PQZDateTime.MaxValue && end != PQZDateTime.MinValue)
        {
          var range = new Tuple<PQZDateTime, PQZDateTime>(start, end);
          return new FENROBEXResultStatusPair<Tuple<PQZDateTime, PQZDateTime>>(range, PQZStatus.OK);
        }

        return new FENROBEXResultStatusPair<Tuple<PQZDateTime, PQZDateTime>>(null, PQZStatus.NotConfigured);
      }
      catch (Exception)
      {
        return new FENROBEXResultStatusPair<Tuple<PQZDateTime, PQZDateTime>>(null, PQZStatus.NotAvailable);
      }
    }


    /// <summary>
    /// Requests measurement data for a chart and reports through the given callback instead of
    /// returning a value. Statistics charts send a GetStatisticsRecord; every other chart type
    /// sends a GetBaseDataRecord with an event filter group. The request is sent with a state
    /// array, and GetMeasurementParametersCallback unpacks it to call the caller back.
    /// </summary>
    public void GetMeasurementParameters(ServerCompositeKey key, Guid componentID, IEnumerable<MeasurementParameterBase> parameters, PQZDateTime start,
                                                PQZDateTime end, string commplianceParameterName, ChartSummaryInfo ChartOption, GetMeasurementParametersCallback callback,
                                                int numberOfWishedPoins = 0, List<uint> flaggedEventsIDs = null)
    {
      var server = _dataService.GetServer(key);

      // A missing server or one that is not logged in is reported through the callback at once,
      // before any request is built.
      if (server == null || server.ConnectionState != FENROBEX.Client.Infrastructers.Enums.ConnectionState.LoggedIn)
      {
        callback(key, componentID, PQZStatus.Unknown, commplianceParameterName, null);
        return;
      }
      FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.SessionID);

      Nullable<uint> teimZoneID;
      long teimZoneOffsetTicks;

      LocalizationSettingsUtils.GetTimeZoneIDAndUTCOffset(out teimZoneID, out teimZoneOffsetTicks);

      FiltersGroup filterGroup = new FiltersGroup();
      // Flagged event IDs are used only when the server supports event groups; a non-null empty
      // list still produces a ConfigIDFilter with no values.
      if (flaggedEventsIDs != null && server.SupportEventGroup())
      {
        ConfigIDFilter filter = new ConfigIDFilter();
        foreach (var flaggedEventID in flaggedEventsIDs)
        {
          filter.AddSingleValue((int)flaggedEventID);
        }
        filterGroup.AddFilter(filter);
      }
      else
      {
        // Without usable flagged IDs, the filter falls back to the three
        // aging-harmonic-characteristic event classes.
        ClassFilter classFilterTest = new ClassFilter();

        classFilterTest.AddSingleValue((ushort)EventClass.AgingHarmonicCharacteristicChangeBegin);
        classFilterTest.AddSingleValue((ushort)EventClass.AgingHarmonicCharacteristicChange);
        classFilterTest.AddSingleValue((ushort)EventClass.AgingHarmonicCharacteristicChangeEnd);
        filterGroup.AddFilter(classFilterTest);
      }

      if (ChartOption.ChartType == FENROBEX.PowerQuality.Enums.ChartTypeEnum.Statistics)
      {
        StatisticsChartSummaryInfo statisticSu = (ChartOption as StatisticsChartSummaryInfo);
        List<StatisticsMeasurementParameter> statisticParameters = new List<StatisticsMeasurementParameter>();
        foreach (var item in parameters)
        {
          var paramToAdd = item;
          // In Old power-factor display mode, each statistics parameter may be swapped for another
          // group before it is wrapped with the chart's low and high range.
          if (FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode == PowerFactorDisplayModeEnum.Old)
          {
            paramToAdd = PowerFactorParametersUtils.ChangePowerFactorParameterGroupIfNeeded(paramToAdd);
          }
          StatisticsMeasurementParameter statisticsMeasurementParameter = new StatisticsMeasurementParameter(paramToAdd, (statisticSu.GetLowRange()), (statisticSu.GetHighRange()));
          statisticParameters.Add(statisticsMeasurementParameter);
        }

        GetStatisticsRecord req1 = new GetStatisticsRecord(componentID, start, end, statisticParameters, statisticSu.NumberOfRanges, statisticSu.PercentileLow,
                                              statisticSu.PercentileHigh, CalculationTypeEnum.MaximumPQ, GetStatisticModeEnum.FlagBased,//only statistics can use GetStatisticModeEnum.AggregationBasedCalculations 
                                              statisticSu.AutoDetectMinMax, statisticSu.AutoRound, statisticSu.IncludeFlaggedData);
        req.AddRecord(req1);
      }
      else
      {
        GetBaseDataRecord req1 = new GetBaseDataRecord(componentID, start.TicksTelroLor, end.TicksTelroLor, new List<MeasurementParameterBase>(parameters), CalculationTypeEnum.MaximumPQ, numberOfWishedPoins,
                                                            teimZoneOffsetTicks, filterGroup, false, teimZoneID, false, false, FENROBEXClientWorkspace.Instance.InvestigationSettings.FlaggingApproach,
                                                            server.SupportEventGroup());
        req.AddRecord(req1);
      }

      // The callback reads this array by position: callback, key, component ID and parameter name
      // at indexes 0 to 3, so the order must not change.
      object[] stateToSend ={callback, key, componentID, commplianceParameterName, numberOfWishedPoins};
      // Returns without waiting; the response arrives later in GetMeasurementParametersCallback.
      _communicationService.RequestAsync(req, server.RootServer.URL, GetMeasurementParametersCallback, stateToSend);
    }
    /// <summary>
    /// Unpacks the state array and calls the caller's callback exactly once on every path: with the
    /// transport status on failure, Unknown for an empty response, the error status for an
    /// ErrorRecord, and otherwise the raw first record for the caller to interpret.
    /// </summary>
    private void GetMeasurementParametersCallback(FENROBEXResponse resp, Guid requestGuid, object state, PQZStatus status)
    {
      object[] stateFromRequest = state as object[];
      GetMeasurementParametersCallback callback = stateFromRequest[0] as GetMeasurementParametersCallback;
      ServerCompositeKey key = (ServerCompositeKey)stateFromRequest[1];
      Guid compID = (Guid)stateFromRequest[2];
      string commplianceParameterName = (string)stateFromRequest[3];
      if (status != PQZStatus.OK)
      {
        callback(key, compID, status, commplianceParameterName, null);
        return;
      }

      if (resp.RecordsCount == 0)
      {
        callback(key, compID, PQZStatus.Unknown, commplianceParameterName, null);
        return;
      }
      FENROBEXRecordBase resultBase = resp.GetRecord(0);

      if (resultBase is ErrorRecord)
      {
        ErrorRecord er = resultBase as ErrorRecord;
        callback(key, compID, er.Status, commplianceParameterName, null);
        return;
      }
      else
      {
        callback(key, compID, status, commplianceParameterName, resultBase);
        return;
      }
    }

    #endregion //old methods
  }
}
