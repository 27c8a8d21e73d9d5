/*
 * Runs a compliance report task from its XML configuration and reports the outcome. It parses the
 * settings and may skip an event-triggered run whose event does not match the configured start or
 * end setting. It then sets up number formats, language, fonts and orientation, and groups the
 * task's measurement points into a map from component to feeder indexes. It asks the backend
 * through _xmlRequest for a cleaned compliance parameter set and builds a shared configuration
 * container. Reports are then built either merged (per feeder, or all components at once) or per
 * component and feeder, including event windows for background event-only output. Per-feeder
 * failures are collected in an error set, while cancellation, some result codes and exceptions end
 * the run early; at the end it composes the status text, email and SMS messages and the final
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.PowerQuality;
using FENROBEX.CommonUI.ParameterColorManager;

using FENROBEX.CommonTask;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Utility;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.Data.Tasks.ExportDataTask.Data;
using FENROBEX.Data.Triggers;

using FENROBEX.PowerQuality.Rules;

using FENROBEX.Translator;
using FENROBEX.PQZxml;
using TelroLor;

namespace FENROBEX.CommonReport
{
    public abstract partial class BaseReportTask : BaseTask, ITask, IDisposable
    {
        #region Implement functions

        /// <summary>
        /// Every return statement in this method is preceded by a call to HandleEngineStateChange
        /// or HandleCancelled, so the engine is told the outcome on each early exit as well as at
        /// the end.
        /// </summary>
        public virtual void Run(string xmlConfiguration)
        {
            // Tick values filled by ReadStartEndTimeFromTriggerConfigurations; they become the
            // report window in startSelectedEvent and endSelectedEvent.
            long taskStartTime = 0;
            long taskEndTime = 0;

            // These locals are declared before the try block because the notification step after
            // it reads several of them (errors, summaries, components_feeders, triggeringEvent,
            // taskGuersSubject, timeOffset). If the try block throws, the catch returns before
            // they are read.
            HashSet<EventBase> selectedEvents = null;
            PQZDateTime startSelectedEvent = PQZDateTime.MinValue;
            PQZDateTime endSelectedEvent = PQZDateTime.MaxValue;
            TaskTriggerType triggerType = 0;
            // Each entry is a component id, a feeder index and a message. Merged runs that cover
            // no single component record Guid.Empty with feeder 0. Because this is a HashSet, an
            // identical triple is stored only once.
            System.Collections.Generic.HashSet<System.Tuple<System.Guid, uint, string>> errors = new HashSet<Tuple<Guid, uint, string>>(); //Guid= componentid uint=feeder index

            // Filled by the report builders through ref parameters, keyed by component. Item1 is
            // used as the summary name in notifications, and Item2 is indexed by the per-component
            // event counter to name each event's summary.
            Dictionary<Guid, Tuple<string, List<string>>> complianceSummariesPerComponent = new Dictionary<Guid, Tuple<string, List<string>>>();

            long triggeringEventSystemIndex;
            string triggeringEventComponentID = string.Empty;
            EventBase triggeringEvent = null;
            string taskGuersSubject = string.Empty;
            PQZTimeSpan? timeOffset = null;
            // Component id mapped to the feeder indexes selected for it, built from the task's
            // measurement points after the component filter is applied.
            Dictionary<Guid, List<uint>> components_feeders = new Dictionary<Guid, List<uint>>();

            try
            {
                bool createEmailAndSMS = false;
                // The parsed container is the single source of settings for the rest of the run.
                var confAndValContainer = PQZxmlReader.ReadConfigurationAndValueContainer(xmlConfiguration);
                if (confAndValContainer != null)
                {
                    // The field copy is what the completion step reads for
                    // BOOL_POPUP_DIALOG_ON_COMPLETE after the try block.
                    _confAndValContainer = confAndValContainer;
                }
                //EventTrigger
                Guid selectedEventComponentID = Guid.Empty;
                var selectedEventSystemIndex = 0L;

                FENROBEX.Data.Events.PQEvent selectedEvent = null;
                // An event is identified by both a system index and a component id. When the index
                // is absent, -1 marks "no event", and if the component string does not parse, the
                // id stays Guid.Empty; either case disables the skip check below.
                if (confAndValContainer.TryGetConfigurationValue<long>(StandardConfigurationEnum.INTERNAL_LONG_EVENT_SYSTEM_ID, out selectedEventSystemIndex))
                {
                    String cmpID;
                    if (confAndValContainer.TryGetConfigurationValue<String>(StandardConfigurationEnum.INTERNAL_STR_EXPORTS_EVENT_INFORMATION, out cmpID))
                        Guid.TryParse(cmpID, out selectedEventComponentID);
                }
                else
                {
                    selectedEventSystemIndex = -1;
                }


                //Task trigger type
                byte extractedTriggerType = 0;
                // Time is the default when STD_TASK_TRIGGER_TYPE is absent; this value only drives
                // the skip check.
                var taskType = TaskTriggerType.Time;
                if (confAndValContainer.TryGetConfigurationValue<byte>(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE, out extractedTriggerType))
                {
                    taskType = (TaskTriggerType)extractedTriggerType;
                }

                if (taskType == TaskTriggerType.Event)
                {
                    if (selectedEventSystemIndex != -1 && selectedEventComponentID != Guid.Empty)
                    {
                        // The lookup can return null, in which case the run continues without the
                        // skip check.
                        selectedEvent = GetEventFromEventID(selectedEventComponentID, selectedEventSystemIndex);
                        if (selectedEvent != null)
                        {
                            //get start only or not flag from configuration
                            StartEventTriggerType startEvLimit = StartEventTriggerType.End;
                            byte startEventLimit;
                            if (confAndValContainer.TryGetConfigurationValue<byte>(StandardConfigurationEnum.STD_TASK_START_EVENT_TRIGGER_TYPE, out startEventLimit))
                                startEvLimit = (StartEventTriggerType)startEventLimit;
                            // && binds tighter than ||, so the run is skipped when the setting is
                            // Start but the event is not a start event, or the setting is End and
                            // the event is a start event. For example, an End setting with a start
                            // event skips; other setting values never skip. A skipped run ends
                            // with SkipTaskResult and progress 100, and it produces no output.
                            if (((startEvLimit == StartEventTriggerType.Start) && (!EventsDataUtility.IsStartEvent(selectedEvent))) || (startEvLimit == StartEventTriggerType.End) && EventsDataUtility.IsStartEvent(selectedEvent))
                            {
                                String errMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedsuccessfully", "Task finished successfully");
                                _taskState.Progress = 100;
                                HandleEngineStateChange(TaskStateCode.SkipTaskResult, errMessage);
                                return;
                            }
                        }
                    }
                }

                //Task Trigger
                IPQSTrigger taskTrigger = GetTaskTriggerFromConfigurations(confAndValContainer);
                // Read again with GetConfigurationValue instead of the TryGet form, so the Time
                // default from above is not applied here. This triggerType drives every later
                // branch and the notifications.
                triggerType = (TaskTriggerType)confAndValContainer.GetConfigurationValue<byte>(
                    StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE);
                // Stays false when the key is absent. It is forwarded both in the report container
                // and as an argument to RunTaskOnComponent.
                confAndValContainer.TryGetConfigurationValue<bool>(StandardConfigurationEnum.BOOL_LOCATION_NOT_SET, out createEmailAndSMS);

                //Trigger
                long? triggeredevent = null;
                // For event triggers, the event index and component info are serialized into a
                // small container and stored as the task's AdditionalData. The background event
                // branch that also writes AdditionalData requires a Background trigger, so it does
                // not overwrite this value.
                if (triggerType == TaskTriggerType.Event)
                {
                    // triggeredevent stays null for every trigger type other than Event, and it is
                    // passed to every report builder.
                    triggeredevent = confAndValContainer.GetConfigurationValue<long>(StandardConfigurationEnum.INTERNAL_LONG_EVENT_SYSTEM_ID);
                    var givenEventInfo = confAndValContainer.GetConfigurationValue<string>(StandardConfigurationEnum.INTERNAL_STR_EXPORTS_EVENT_INFORMATION);

                    ConfigurationParameterAndValueContainer fortimestamps = new ConfigurationParameterAndValueContainer();
                    fortimestamps.AddParamWithValue(StandardConfigurationEnum.INTERNAL_LONG_EVENT_SYSTEM_ID, triggeredevent.Value);
                    fortimestamps.AddParamWithValue(StandardConfigurationEnum.INTERNAL_STR_EXPORTS_EVENT_INFORMATION, givenEventInfo);
                    string eventstamp = PQZxmlWriter.WriteParameterAndValueContainer(fortimestamps);
                    _taskState.AdditionalData = eventstamp;
                }

                //Time Range
                base.ReadStartEndTimeFromTriggerConfigurations(triggerType, confAndValContainer, taskTrigger, out taskStartTime, out taskEndTime);
                // The definitions XML is sent to the server as parametersFilePath and is also
                // passed to every report builder.
                String reportFormatXML = confAndValContainer.GetConfigurationValue<String>(
                                        StandardConfigurationEnum.STR_DEFINITIONS_CONTAINER_XML);
                startSelectedEvent = new PQZDateTime(taskStartTime);
                endSelectedEvent = new PQZDateTime(taskEndTime);

                //Output directory
                var outputRecordsTypeData = GetOutputRecordsData(confAndValContainer);

                String parameterValueUserDefineSettings;
                // The color settings go into the ParameterColorManager.Instance singleton, so they
                // apply to everything that reads that instance.
                if (confAndValContainer.TryGetConfigurationValue<String>(StandardConfigurationEnum.STR_PARAMETER_COLOR_USER_DEFINE_SETTINGS, out parameterValueUserDefineSettings))
                {
                    ParameterColorManager.Instance.InitByXmlString(parameterValueUserDefineSettings);
                }
                // The output time-zone offset is computed for the report start time and passed to
                // every report builder call.
                PQZTimeSpan outputTimeZoneOffset = SetCultureData(confAndValContainer, startSelectedEvent);

                //Number Format data
                String numericCustomCultureName;
                // When the setting is absent, _numericCustomCultureName keeps whatever value the
                // field already held.
                if (confAndValContainer.TryGetConfigurationValue<String>(StandardConfigurationEnum.STD_CUSTOM_CULTURE_NAME, out numericCustomCultureName))
                {
                    _numericCustomCultureName = numericCustomCultureName;
                }

                // A new NumbersFormatSettings object replaces the one on the singleton, so the
                // decimal places below must be set after this line to land on the new object.
                LocalizationSettings.Instance.NumberFormatSettings = new NumbersFormatSettings(NumbersFormatEnum.InvariantCulture, _numericCustomCultureName);

                uint calcDecimalPlacesFormat;
                // The uint is cast to ushort, so values above 65535 wrap; for example, 65539
                // becomes 3. When the setting is absent the default is 3 places.
                if (confAndValContainer.TryGetConfigurationValue<uint>(StandardConfigurationEnum.CALCULATED_DATA_DECIMAL_ROUND_NUMBERS, out calcDecimalPlacesFormat))
                {
                    LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces = (ushort)calcDecimalPlacesFormat;
                }
                else
                {
                    LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces = 3;//Default
                }

                uint precentageDecimalPlacesFormat;
                // Same cast rule as above; the default is 2 places for percentages.
                if (confAndValContainer.TryGetConfigurationValue<uint>(StandardConfigurationEnum.STD_PRECENTAGE_DECIMAL_ROUND_NUMBERS, out precentageDecimalPlacesFormat))
                {
                    LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces = (ushort)precentageDecimalPlacesFormat;
                }
                else
                {
                    LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces = 2;//Default
                }

                //Language
                string task_selected_language = string.Empty;
                // The language manager is initialized before any translated text is produced
                // below. Traditional Chinese, Simplified Chinese and Korean select
                // GENERAL_FONT_TYPE, and every other language clears the font.
                confAndValContainer.TryGetConfigurationValue<String>(StandardConfigurationEnum.STD_TASK_LANGUAGE, out task_selected_language);
                base.InitializeLanguageManager(task_selected_language);
                if (task_selected_language.Equals("zh-CHT") || task_selected_language.Equals("zh-CHS") || task_selected_language.Equals("ko-KR")) //Chinese or Korean language
                    SelectedFontType = GENERAL_FONT_TYPE;
                else
                    SelectedFontType = null;
                // Stays null unless STR_EXPORT_REPORT_SELECTED_DATA_LOG is present; the null is
                // then passed on to the builders as it is.
                ComplianceParametersSelection selectedComplianceParameters = null;
                String selectedParameters = confAndValContainer.GetConfigurationValue<String>(StandardConfigurationEnum.STR_EXPORT_REPORT_SELECTED_DATA_LOG);
                if (selectedParameters != null)
                    selectedComplianceParameters = PowerQualityUtility.ParseSelectedComplianceParameters(
                    selectedParameters);

                // The output folder is resolved from the configuration and kept in
                // _defaultFolderPath.
                _defaultFolderPath = base.SetOutputDirectory(confAndValContainer);

                uint outputFileDestination = confAndValContainer.GetConfigurationValue<uint>(StandardConfigurationEnum.STD_OUTPUT_LOCATION); //0 local , 1 remote, 2 local + remote

                String ftpDestinationPath = confAndValContainer.GetConfigurationValue<String>(StandardConfigurationEnum.STD_TASK_FTP_PATH);
                bool showLandscapeReport;
                // Landscape defaults to true when the setting is absent.
                if (!confAndValContainer.TryGetConfigurationValue<bool>(StandardConfigurationEnum.LANDSCAPE, out showLandscapeReport))
                {
                    showLandscapeReport = true;
                }

                // When TASK_CREATE_COMPLIANCE_SUMMARY_IN_LANDSCAPE is present and true,
                // showLandscapeReport is forced to false. If it is absent or false, the LANDSCAPE
                // value or its true default is kept.
                var showSummaryInLandScape = new CustomConfiguration("TASK_CREATE_COMPLIANCE_SUMMARY_IN_LANDSCAPE", FENROBEXType.BOOL);
                bool createComplianceLandscape = false;

                if (confAndValContainer.TryGetConfigurationValue<bool>(showSummaryInLandScape, out createComplianceLandscape))
                {
                    if (createComplianceLandscape)
                        showLandscapeReport = false;
                }

                // Keyed by measurement point, each of which carries a component id and a feeder
                // id.
                Dictionary<ComponentMeasurementPoint, String> taskComponentFeeders = base.GetTaskComponents(confAndValContainer);
                string selectedComponentID;

                if (!confAndValContainer.TryGetConfigurationValue<String>(StandardConfigurationEnum.STR_EXPORT_REPORT_SELECTED_COMPONENT, out selectedComponentID))
                    selectedComponentID = String.Empty;

                Guid selectedCompID;

                bool compareCmp = true;
                // COMPARE_CMP defaults to true, which enables the component filter below.
                if (!confAndValContainer.TryGetConfigurationValue<bool>(new CustomConfiguration(CustomConfigurationEnum.COMPARE_CMP.ToString(), FENROBEXType.BOOL), out compareCmp))
                    compareCmp = true;

                selectedCompID = Guid.Empty;
                // A missing or unparsable selected component leaves Guid.Empty, which keeps every
                // measurement point.
                if (!Guid.TryParse(selectedComponentID, out selectedCompID))
                    selectedCompID = Guid.Empty;

                // When the filter is enabled and a component is selected, points from other
                // components are dropped. The keys are copied with ToList because removing entries
                // while enumerating the dictionary's own Keys would throw.
                if (compareCmp)
                {
                    foreach (var componentMeasurementPoint in taskComponentFeeders.Keys.ToList())
                    {
                        if (selectedCompID != Guid.Empty && selectedCompID != componentMeasurementPoint.SelectedCompID)
                        {
                            taskComponentFeeders.Remove(componentMeasurementPoint);
                        }
                    }
                }


                // Groups feeders by component and counts the points. For example, points (A,1),
                // (A,2) and (B,0) give {A:[1,2], B:[0]} with totalFeeders 3.
                int totalFeeders = 0;
                List<Guid> listdGuids = new List<Guid>();
                foreach (var taskComponentMeasurementPoint in taskComponentFeeders.Keys)
                {
                    List<uint> feederIDs;
                    if (!components_feeders.TryGetValue(taskComponentMeasurementPoint.SelectedCompID, out feederIDs))
                    {
                        feederIDs = new List<uint>();
                        components_feeders.Add(taskComponentMeasurementPoint.SelectedCompID, feederIDs);
                    }
                    feederIDs.Add(taskComponentMeasurementPoint.FeederID);
                    totalFeeders++;
                }

                // Stays null when there are no components or when the reply lacks
                // INT_CLEANED_COMPLIANCE_PARAMETERS; it is later passed to RunTaskOnComponent.
                ComplianceData selectedComplianceData = null;
                //C.update the complaince parameters
                ConfigurationParameterAndValueContainer configurationParameterAndValueContainer = new ConfigurationParameterAndValueContainer();
                // The same wrapped definitions XML is reused in both the server request and the
                // report container.
                var parametersFilePath = new FENROBEXValue<string>(reportFormatXML);
                {
                    // With at least one component, a BackupSystemCompliance request is built for
                    // the first component in the map only. It carries just the definitions XML, is
                    // wrapped in a FENROBEXRequest with a new id and sent as XML through
                    // _xmlRequest, and the reply is parsed back into a message.
                    if (components_feeders.Count > 0)
                    {
                        var conf_from_container_to_srv_request = new ConfigurationParameterAndValue(
                               StandardConfigurationEnum.STR_DEFINITIONS_CONTAINER_XML,
                               parametersFilePath);
                        configurationParameterAndValueContainer.Add(conf_from_container_to_srv_request);

                        //one parameter file for the whole task
                        var firstkeyvalue = components_feeders.First();
                        var operationRequestRecord = new OperationRequestRecord(
                        firstkeyvalue.Key, OperationType.BackupSystemCompliance,
                        configurationParameterAndValueContainer);

                        FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
                        request.AddRecord(operationRequestRecord);

                        String xmlEncodedRequest = PQZxmlWriter.WriteMessage(request, true);
                        String xmlEncodedResult = _xmlRequest(xmlEncodedRequest);

                        var fenrobexResponse = PQZxmlReader.ReadMessage(
                                xmlEncodedResult);

                        // The first record of the reply is read as the operation response, and its
                        // result container is searched for the cleaned compliance parameters
                        // string.
                        OperationResponseRecord operationResponseRecord = fenrobexResponse.GetRecord(0) as OperationResponseRecord;
                        String complianceString;
                        if (operationResponseRecord.OperationConfigurationResult.TryGetConfigurationValue<String>(
                            StandardConfigurationEnum.INT_CLEANED_COMPLIANCE_PARAMETERS, out complianceString))
                        {
                            selectedComplianceData = PowerQualityUtility.ParseComplianceString(complianceString);
                        }
                    }

                }
                // A fresh container for report generation holds the run-wide start and end times,
                // the definitions XML, the landscape flag and BOOL_LOCATION_NOT_SET. The
                // per-component branch adds a feeder id and event windows to it as it goes.
                configurationParameterAndValueContainer = new ConfigurationParameterAndValueContainer();
                //
                var startStamp = new FENROBEXValue<PQZDateTime>(startSelectedEvent, FENROBEXType.PQZTIME);
                {
                    var startDate_conf_to_srv_request = new ConfigurationParameterAndValue(
                            StandardConfigurationEnum.STD_COMPLIANCE_START_TIME,
                            startStamp);
                    configurationParameterAndValueContainer.Add(startDate_conf_to_srv_request);
                }
                //
                var endStamp = new FENROBEXValue<PQZDateTime>(endSelectedEvent, FENROBEXType.PQZTIME);
                {
                    var endDate_conf_to_srv_request = new ConfigurationParameterAndValue(
                            StandardConfigurationEnum.STD_COMPLIANCE_END_TIME,
                            endStamp);
                    configurationParameterAndValueContainer.Add(endDate_conf_to_srv_request);
                }
                //
                {
                    var conf_from_container_to_srv_request = new ConfigurationParameterAndValue(
                            StandardConfigurationEnum.STR_DEFINITIONS_CONTAINER_XML,
                            parametersFilePath);
                    configurationParameterAndValueContainer.Add(conf_from_container_to_srv_request);
                }
                //
                var showLandscapeReportValue = new FENROBEXValue<bool>(showLandscapeReport);
                {
                    var showLandscapeReportSrv_request = new ConfigurationParameterAndValue(
                            StandardConfigurationEnum.LANDSCAPE,
                            showLandscapeReportValue);
                    configurationParameterAndValueContainer.Add(showLandscapeReportSrv_request);
                }
                //
                var fileFormatValue = new FENROBEXValue<bool>(createEmailAndSMS);
                {
                    var fileFormatSrv_request = new ConfigurationParameterAndValue(
                            StandardConfigurationEnum.BOOL_LOCATION_NOT_SET,
                            fileFormatValue);
                    configurationParameterAndValueContainer.Add(fileFormatSrv_request);
                }
                // 5 percent is reported up front, and the remaining 95 is split per measurement
                // point. A count of 0 is raised to 1 before the division.
                double progress = 0;
                HanldeEngineProgressChange(5);
                if (totalFeeders == 0)
                {
                    totalFeeders = 1;
                }

                // 95 / totalFeeders is integer division before the result is stored as a double.
                // For example, 3 feeders give 31 and 100 feeders give 0.
                progress = 95 / totalFeeders;
                // Collects event-to-summary links across all components for the events index file.
                List<EventToOutputs> eventsToGetIndexesFile = new List<EventToOutputs>();

                // The merged path runs only when BOOL_MERGEFILESCHANNELS is present and true.
                // Within it, nothing is built unless FILE_PER_COMPONENT_SETTING is also present.
                bool sendToAllOutputsExportSettings = false;
                if (confAndValContainer.TryGetConfigurationValue(
                    StandardConfigurationEnum.BOOL_MERGEFILESCHANNELS, out sendToAllOutputsExportSettings) && sendToAllOutputsExportSettings)
                {
                    byte exportSettingFilePerComponentSetting;
                    if (confAndValContainer.TryGetConfigurationValue<byte>(StandardConfigurationEnum.FILE_PER_COMPONENT_SETTING, out exportSettingFilePerComponentSetting))
                    {
                        // Cancellation is checked before any merged report is started.
                        if (_stopTask)
                        {
                            HandleCancelled();
                            return;
                        }
                        // The setting is stored in _filePerComponentSetting before any merged
                        // report is built.
                        _filePerComponentSetting = (FilePerComponentSettingEnum)exportSettingFilePerComponentSetting;
                        // FilePerFeeder builds one merged report per feeder of each component; any
                        // other setting builds a single report for all of them.
                        if ((FilePerComponentSettingEnum)exportSettingFilePerComponentSetting == FilePerComponentSettingEnum.FilePerFeeder)
                        {
                            foreach (var componentToFeeders in components_feeders)
                            {
                                // The dictionary is created per component, and its single entry is
                                // overwritten for each feeder. As a result, each call sees exactly
                                // one component with one feeder.
                                Dictionary<Guid, List<uint>> componentToFeederId = new Dictionary<Guid, List<uint>>();
                                var key_ = componentToFeeders.Key;
                                var feeders_ = componentToFeeders.Value;
                                // A null feeder list falls back to feeder 0.
                                if (feeders_ == null)
                                    feeders_ = new List<uint>() { 0 };
                                foreach (var feeder_ in feeders_)
                                {
                                    try
                                    {
                                        componentToFeederId[componentToFeeders.Key] = new List<uint>() { feeder_ };
                                        // Each feeder gets a new empty container, so the run-wide
                                        // entries built above are not included here. The time
                                        // range is passed as separate arguments instead.
                                        configurationParameterAndValueContainer = new ConfigurationParameterAndValueContainer();
                                        var complianceSummaryReportTaskResult = BuildComplianceSummaryReportForMultipleComponents(startSelectedEvent, endSelectedEvent, outputTimeZoneOffset, configurationParameterAndValueContainer,
                                        reportFormatXML, progress, selectedComplianceParameters, triggeredevent, false, ref complianceSummariesPerComponent, componentToFeederId,
                                        false);

                                        // On cancellation the run exits immediately, without the
                                        // summary and notification step.
                                        if (_stopTask)
                                        {
                                            HandleCancelled();
                                            return;
                                        }

                                        // Error and FeederNotHaveNetwork report a state but let
                                        // the loop continue, while TimeRangeIsTooLongForReport
                                        // ends the whole run.
                                        if (complianceSummaryReportTaskResult == TaskStateCode.Error)
                                        {
                                            HandleEngineStateChange(complianceSummaryReportTaskResult, "System failure while computing compliance");
                                        }
                                        if (complianceSummaryReportTaskResult == TaskStateCode.TimeRangeIsTooLongForReport) //
                                        {
                                            HandleEngineStateChange(complianceSummaryReportTaskResult, "Time range is too long for report");
                                            return;
                                        }
                                        if (complianceSummaryReportTaskResult == TaskStateCode.FeederNotHaveNetwork) //
                                        {
                                            HandleEngineStateChange(complianceSummaryReportTaskResult, "Selected feeder does not have network");
                                        }
                                        // Any result other than success is recorded with whatever
                                        // _taskState.Description holds at that moment.
                                        if (complianceSummaryReportTaskResult != TaskStateCode.FinishedSuccessfully)
                                        {
                                            errors.Add(Tuple.Create(key_, feeder_, _taskState.Description));
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // An exception from a single feeder is recorded, and the
                                        // loop moves on to the next feeder.
                                        errors.Add(Tuple.Create(key_, feeder_, "Task Inner Exception: " + ex.Message));
                                    }

                                }

                            }
                        }
                        else
                        {
                            try
                            {
                                // Reads the same custom landscape setting as above but with a
                                // default of true, and passes it directly to the builder. For
                                // example, when the setting is absent this gives true, whereas
                                // above it left showLandscapeReport unchanged.
                                var showSumaryInLandScape = new CustomConfiguration("TASK_CREATE_COMPLIANCE_SUMMARY_IN_LANDSCAPE", FENROBEXType.BOOL);
                                bool showLandscapeReport__ = true;
                                if (!confAndValContainer.TryGetConfigurationValue<bool>(showSumaryInLandScape, out showLandscapeReport__))
                                {
                                    showLandscapeReport__ = true;
                                }

                                // Receives the full shared container and the whole
                                // component-to-feeders map in one call.
                                var complianceSummaryReportTaskResult = BuildComplianceSummaryReportForMultipleComponents(startSelectedEvent, endSelectedEvent, outputTimeZoneOffset, configurationParameterAndValueContainer,
                                    reportFormatXML, progress, selectedComplianceParameters, triggeredevent, false, ref complianceSummariesPerComponent, components_feeders,
                                    showLandscapeReport__);
                                if (_stopTask)
                                {
                                    HandleCancelled();
                                    return;
                                }

                                if (complianceSummaryReportTaskResult == TaskStateCode.Error)
                                {
                                    HandleEngineStateChange(complianceSummaryReportTaskResult, "System failure while computing compliance");
                                }
                                if (complianceSummaryReportTaskResult == TaskStateCode.TimeRangeIsTooLongForReport) //
                                {
                                    HandleEngineStateChange(complianceSummaryReportTaskResult, "Time range is too long for report");
                                    return;
                                }
                                if (complianceSummaryReportTaskResult == TaskStateCode.FeederNotHaveNetwork) //
                                {
                                    HandleEngineStateChange(complianceSummaryReportTaskResult, "Selected feeder does not have network");
                                }
                                if (complianceSummaryReportTaskResult != TaskStateCode.FinishedSuccessfully)
                                {
                                    // Merged failures have no single component or feeder, so they
                                    // are recorded as Guid.Empty with feeder 0.
                                    errors.Add(Tuple.Create(Guid.Empty, 0u, _taskState.Description));
                                }

                            }
                            catch (Exception ex)
                            {
                                errors.Add(Tuple.Create(Guid.Empty, 0u, "Task Inner Exception: " + ex.Message));
                            }
                        }



                    }
                }
                else
                {


                    // Per-component path: each component can produce period reports, event
                    // reports, or both, depending on the output type and the trigger.
                    foreach (var componentsFeeders in components_feeders)
                    {
                        // Period reports run for PeriodOnly output or for any event-triggered
                        // task, using the run-wide time range already in the container.
                        if ((outputRecordsTypeData is PeriodOnlyOutputRecordsTypeData) || (triggerType == TaskTriggerType.Event))
                        {// Period only

                            var keycomponentsFeeders = componentsFeeders.Key;
                            var valueFeeders = componentsFeeders.Value;

                            // A null feeder list falls back to feeder 0.
                            if (valueFeeders == null)
                                valueFeeders = new List<uint>() { 0 };

                            foreach (var feederID in valueFeeders)
                            {
                                // The previous feeder's INT32_FEEDER_ID entry is removed by its
                                // configuration key before the current one is added, because the
                                // container is reused across iterations.
                                var ocrd = new StandardConfiguration(StandardConfigurationEnum.INT32_FEEDER_ID, FENROBEXType.UINT4);
                                configurationParameterAndValueContainer.Remove(ocrd);

                                // The value holds the feeder index as a UINT4.
                                var startStampOutput = new FENROBEXValue<uint>(feederID, FENROBEXType.UINT4);
                                {
                                    var conc = new ConfigurationParameterAndValue(
                                            StandardConfigurationEnum.INT32_FEEDER_ID,
                                            startStampOutput);
                                    configurationParameterAndValueContainer.Add(conc);
                                }
                                try
                                {
                                    // Each call gets the per-feeder progress share and the cleaned
                                    // compliance data, and it adds its summaries to
                                    // complianceSummariesPerComponent.
                                    var complianceSummaryReportTaskResult = RunTaskOnComponent(outputTimeZoneOffset, feederID, configurationParameterAndValueContainer, keycomponentsFeeders,
                                    reportFormatXML, progress, selectedComplianceParameters, triggeredevent, createEmailAndSMS, selectedComplianceData, ref complianceSummariesPerComponent);
                                    if (_stopTask)
                                    {
                                        HandleCancelled();
                                        return;
                                    }

                                    // Same handling as the merged branch: only
                                    // TimeRangeIsTooLongForReport stops the run; the other
                                    // non-success codes are recorded as errors.
                                    if (complianceSummaryReportTaskResult == TaskStateCode.Error)
                                    {
                                        HandleEngineStateChange(complianceSummaryReportTaskResult, "System failure while computing compliance");
                                    }
                                    if (complianceSummaryReportTaskResult == TaskStateCode.TimeRangeIsTooLongForReport) //
                                    {
                                        HandleEngineStateChange(complianceSummaryReportTaskResult, "Time range is too long for report");
                                        return;
                                    }
                                    if (complianceSummaryReportTaskResult == TaskStateCode.FeederNotHaveNetwork) //
                                    {
                                        HandleEngineStateChange(complianceSummaryReportTaskResult, "Selected feeder does not have network");
                                    }
                                    if (complianceSummaryReportTaskResult != TaskStateCode.FinishedSuccessfully)
                                    {
                                        errors.Add(Tuple.Create(keycomponentsFeeders, feederID, _taskState.Description));
                                    }
                                }
                                catch (Exception ex)
                                {
                                    errors.Add(Tuple.Create(keycomponentsFeeders, feederID, "Task Inner Exception: " + ex.Message));
                                }

                                // FTP upload is attempted after every feeder whenever
                                // BOOL_FTP_ENABLED is present, whatever its value. Each call
                                // receives the whole summary dictionary accumulated so far.
                                try
                                {
                                    if (confAndValContainer.Contains(StandardConfigurationEnum.BOOL_FTP_ENABLED))
                                        base.HandleFTPOutputRequests(confAndValContainer, complianceSummariesPerComponent);
                                }
                                catch (Exception)
                                {
                                    // An upload failure only changes the description text; it does
                                    // not add an entry to errors.
                                    _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedsuccessfullyFailToSaveOutputs", "Task finished successfully fail to save the outputs");
                                }

                            }

                        }

                        // Event reports run only for background tasks whose output type is
                        // EventsOnly. Events are fetched for the component within the run's
                        // window, limited to the requested record types and custom events.
                        var eventOnlyOutputRecordsTypeData = outputRecordsTypeData as EventsOnlyOutputRecordsTypeData;
                        if (eventOnlyOutputRecordsTypeData != null && triggerType == TaskTriggerType.Background)
                        {
                            List<EventBase> selectedEventsPerDevice = new List<EventBase>(GetEventsFromComponent(componentsFeeders.Key,
                                startSelectedEvent.TicksTelroLor, endSelectedEvent.TicksTelroLor,
                                eventOnlyOutputRecordsTypeData.RequestedEventsRecords, eventOnlyOutputRecordsTypeData.RequestedCustomEvents));

                            if (selectedEventsPerDevice.Count > 0)
                            {//Event Only
                                // Splits the per-feeder share across events. For example, a share
                                // of 31 with 4 events gives 7.75 for each event.
                                double eventProgress = progress / selectedEventsPerDevice.Count;
                                // Counts successful summaries for this component only; it indexes
                                // Item2 of the component's summary entry.
                                int eventsCounter = 0;
                                for (int i = 0; i < selectedEventsPerDevice.Count; i++)
                                {
                                    var actualEvent = selectedEventsPerDevice[i];
                                    PQEvent pqEvent = actualEvent as PQEvent;
                                    if (triggeredevent.HasValue)
                                    {
                                        if (actualEvent.SystemIndex != triggeredevent.Value)
                                            continue;
                                    }

                                    // Both margins are raised to at least
                                    // MIN_ALLOWED_PQZ_TIME_SPAN_TICKS_EVENT_MARGIN. The clamped
                                    // values are written back into the shared output data object,
                                    // so later events and components see them too.
                                    if (eventOnlyOutputRecordsTypeData.PreEventMarginPQZTicks < MIN_ALLOWED_PQZ_TIME_SPAN_TICKS_EVENT_MARGIN)
                                        eventOnlyOutputRecordsTypeData.PreEventMarginPQZTicks = MIN_ALLOWED_PQZ_TIME_SPAN_TICKS_EVENT_MARGIN;

                                    if (eventOnlyOutputRecordsTypeData.PostEventMarginPQZTicks < MIN_ALLOWED_PQZ_TIME_SPAN_TICKS_EVENT_MARGIN)
                                        eventOnlyOutputRecordsTypeData.PostEventMarginPQZTicks = MIN_ALLOWED_PQZ_TIME_SPAN_TICKS_EVENT_MARGIN;

                                    // The window runs from the event start minus the pre margin to
                                    // the event end plus the post margin.
                                    var startEventOriginal = selectedEventsPerDevice[i].StartTime;

                                    var startTime = new PQZDateTime(startEventOriginal.TicksTelroLor - eventOnlyOutputRecordsTypeData.PreEventMarginPQZTicks);
                                    var startTimeTicks = startTime.TicksTelroLor;
                                    PQZDateTime tmpEndTimeOriginal;
                                    // An end time of MinValue is treated as having no end, so the
                                    // start time is used instead. For example, start 1000, pre 200
                                    // and post 300 give a window of 800 to 1300.
                                    if (selectedEventsPerDevice[i].EndTime == PQZDateTime.MinValue)
                                    {
                                        tmpEndTimeOriginal = selectedEventsPerDevice[i].StartTime;
                                    }
                                    else
                                    {
                                        tmpEndTimeOriginal = selectedEventsPerDevice[i].EndTime;
                                    }

                                    var endTime = new PQZDateTime(tmpEndTimeOriginal.TicksTelroLor + eventOnlyOutputRecordsTypeData.PostEventMarginPQZTicks);
                                    var endTimeTicks = endTime.TicksTelroLor;

                                    // If the window is empty or inverted, the end is moved to
                                    // start plus the pre margin, so the window is always non-empty
                                    // after this line.
                                    if (startTimeTicks >= endTimeTicks) endTimeTicks = startTimeTicks + eventOnlyOutputRecordsTypeData.PreEventMarginPQZTicks;

                                    // The event window's start and end are added to the shared
                                    // container that RunTaskOnComponent receives for this event.
                                    startStamp = new FENROBEXValue<PQZDateTime>(new PQZDateTime(startTimeTicks), FENROBEXType.PQZTIME);
                                    {
                                        var startDate_conf_to_srv_request = new ConfigurationParameterAndValue(
                                                StandardConfigurationEnum.STD_COMPLIANCE_START_TIME,
                                                startStamp);
                                        configurationParameterAndValueContainer.Add(startDate_conf_to_srv_request);
                                    }
                                    endStamp = new FENROBEXValue<PQZDateTime>(new PQZDateTime(endTimeTicks), FENROBEXType.PQZTIME);
                                    {
                                        var endDate_conf_to_srv_request = new ConfigurationParameterAndValue(
                                                StandardConfigurationEnum.STD_COMPLIANCE_END_TIME,
                                                endStamp);
                                        configurationParameterAndValueContainer.Add(endDate_conf_to_srv_request);
                                    }

                                    var componentKey = componentsFeeders.Key;
                                    var feeders = new List<uint>() { 0 };

                                    // Feeder choice: a PQEvent with its own feeders uses those. A
                                    // PQEvent with no feeders, or a SystemEvent, uses the
                                    // component's configured feeders when that list is non-empty.
                                    // Every other case uses feeder 0.
                                    if (pqEvent != null)
                                    {
                                        if (pqEvent.Feeders.Count > 0)
                                        {
                                            feeders = pqEvent.Feeders.ToList();
                                        }
                                        else
                                        {
                                            if (componentsFeeders.Value != null && componentsFeeders.Value.Count > 0)
                                                feeders = componentsFeeders.Value;
                                        }
                                    }
                                    else
                                    {
                                        if (actualEvent is SystemEvent)
                                        {
                                            if (componentsFeeders.Value != null && componentsFeeders.Value.Count > 0)
                                                feeders = componentsFeeders.Value;
                                        }
                                    }
                                    foreach (var feederID in feeders)
                                    {
                                        // As in the period branch, the previous feeder entry is
                                        // removed by its key before the current feeder is added.
                                        var ocrd = new StandardConfiguration(StandardConfigurationEnum.INT32_FEEDER_ID, FENROBEXType.UINT4);
                                        configurationParameterAndValueContainer.Remove(ocrd);

                                        var startStampOutput = new FENROBEXValue<uint>(feederID, FENROBEXType.UINT4);
                                        {
                                            var conc = new ConfigurationParameterAndValue(
                                                    StandardConfigurationEnum.INT32_FEEDER_ID,
                                                    startStampOutput);
                                            configurationParameterAndValueContainer.Add(conc);
                                        }
                                        try
                                        {
                                            var complianceSummaryReportTaskResult = RunTaskOnComponent(outputTimeZoneOffset, feederID, configurationParameterAndValueContainer, componentKey,
                                            reportFormatXML, eventProgress, selectedComplianceParameters, triggeredevent, createEmailAndSMS, selectedComplianceData, ref complianceSummariesPerComponent);
                                            if (_stopTask)
                                            {
                                                HandleCancelled();
                                                return;
                                            }
                                            string message = string.Empty;
                                            // Unlike the period branch, Error,
                                            // TimeRangeIsTooLongForReport and FeederNotHaveNetwork
                                            // each end the whole run with FinishedWithErrors and
                                            // progress 100.
                                            switch (complianceSummaryReportTaskResult)
                                            {
                                                case (TaskStateCode.Error):
                                                    message = "System failure while computing compliance";
                                                    break;
                                                case (TaskStateCode.TimeRangeIsTooLongForReport):
                                                    message = "Time range is too long for report";
                                                    break;
                                                case (TaskStateCode.FeederNotHaveNetwork):
                                                    message = "Selected feeder does not have network";
                                                    break;
                                            }

                                            if (!string.IsNullOrEmpty(message))
                                            {
                                                _taskState.Progress = 100;
                                                HandleEngineStateChange(TaskStateCode.FinishedWithErrors, message);
                                                return;
                                            }

                                            if (complianceSummaryReportTaskResult != TaskStateCode.FinishedSuccessfully)
                                            {
                                                errors.Add(Tuple.Create(componentKey, feederID, _taskState.Description));
                                            }
                                            // On success, the component's summary list is indexed
                                            // by eventsCounter to name this event's output. For
                                            // example, the second successful event uses Item2[1];
                                            // it is linked to the event's SystemIndex for the
                                            // index file.
                                            if (complianceSummaryReportTaskResult == TaskStateCode.FinishedSuccessfully)
                                            {
                                                if (complianceSummariesPerComponent.Count > 0)
                                                {
                                                    string summaryName = string.Empty;

                                                    Tuple<string, List<string>> fileSummaryName;

                                                    if (complianceSummariesPerComponent.TryGetValue(componentsFeeders.Key, out fileSummaryName))
                                                    {
                                                        summaryName += fileSummaryName.Item2[eventsCounter];
                                                        EventToOutputs etos = new EventToOutputs(componentsFeeders.Key, actualEvent.SystemIndex, new List<string>
                                                        {
                                                            summaryName
                                                        });
                                                        eventsCounter++;
                                                        eventsToGetIndexesFile.Add(etos);
                                                    }

                                                }
                                            }
                                        }
                                        catch (Exception)
                                        {
                                            // An exception is recorded with the current
                                            // description rather than the exception message.
                                            errors.Add(Tuple.Create(componentKey, feederID, _taskState.Description));
                                        }

                                        try
                                        {
                                            if (confAndValContainer.Contains(StandardConfigurationEnum.BOOL_FTP_ENABLED))
                                                base.HandleFTPOutputRequests(confAndValContainer, complianceSummariesPerComponent);
                                        }
                                        catch (Exception)
                                        {
                                            _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedsuccessfullyFailToSaveOutputs", "Task finished successfully fail to save the outputs");
                                        }
                                    }
                                }
                                // After each component's events, the whole accumulated list is
                                // written again, and the result replaces AdditionalData.
                                if (eventsToGetIndexesFile.Count > 0) //save summary index file for every output has event
                                {
                                    _taskState.AdditionalData = WriteEventsIndexToOutpus(eventsToGetIndexesFile);
                                }

                            }
                        }
                    }
                }

                // When the configuration names a triggering event, it is looked up to supply event
                // details and a time offset for the notifications. A component id that is not a
                // valid Guid makes new Guid throw, which the outer catch turns into
                // FinishedWithErrors.
                if (confAndValContainer.TryGetConfigurationValue<long>(StandardConfigurationEnum.INTERNAL_LONG_EVENT_SYSTEM_ID, out triggeringEventSystemIndex) &&
                    confAndValContainer.TryGetConfigurationValue<String>(StandardConfigurationEnum.INTERNAL_STR_EXPORTS_EVENT_INFORMATION, out triggeringEventComponentID))
                {
                    Guid triggeringComponentGuid = new Guid(triggeringEventComponentID);
                    base.GetEventBySystemIndex(triggeringComponentGuid, triggeringEventSystemIndex, out selectedEvents, out taskGuersSubject);
                    if (selectedEvents != null && selectedEvents.Count > 0)
                    {
                        triggeringEvent = selectedEvents.First();
                        // The offset is computed at the triggering event's start time, not at the
                        // report window start.
                        timeOffset = base.GetOffsetFromConfigurations(confAndValContainer, new PQZDateTime(triggeringEvent.StartTime.TicksTelroLor));
                    }
                }
            }
            catch (Exception e) //catch may got from task above.
            {
                // Any exception not caught inside the loops ends the run here, with progress 100,
                // FinishedWithErrors and the exception message; no notification text is built.
                _taskState.Progress = 100;
                HandleEngineStateChange(
                       TaskStateCode.FinishedWithErrors,
                       "Error with task configurations or with compliance engine. Ex: " + e.Message);
                return;
            }

            // The success text is set first and then replaced when errors exist.
            TaskStateCode resultCode = TaskStateCode.FinishedSuccessfully;
            _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedsuccessfully", "Task finished successfully");
            _taskState.Progress = 100;

            if (errors.Count != 0)
            {
                resultCode = TaskStateCode.FinishedWithErrors;
                _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskHadErrors", "Task finished with errors");
                // Each error adds a line made of the translated feeder label, the feeder index, a
                // colon and the message. For example, "Feeder" with index 2 and message X gives
                // "Feeder2: X"; the lines follow the HashSet's enumeration order.
                foreach (var tuple in errors)
                {
                    _taskState.Description += "\n";

                    _taskState.Description += TranslationManager.Instance.TranslateOrSetDefault("Common_StandardConfiguration_STD_FEEDER", "Feeder");
                    _taskState.Description += tuple.Item2 + ": " + tuple.Item3;
                }
            }



            // BOOL_POPUP_DIALOG_ON_COMPLETE selects the per-component notification format and
            // defaults to false.
            bool createEmail_SMS_componen = false;
            if (_confAndValContainer != null)
            {
                if (!_confAndValContainer.TryGetConfigurationValue<bool>(StandardConfigurationEnum.BOOL_POPUP_DIALOG_ON_COMPLETE, out createEmail_SMS_componen))
                {
                    createEmail_SMS_componen = false;
                }
            }





            string emailSubjectPQZ = "";
            string emaiLSMS = "";
            List<string> eventsNames = new List<string>();
            List<Tuple<string, string>> complianceNames = new List<Tuple<string, string>>();

            if (createEmail_SMS_componen)
            {
                // One (summary name, feeder name) pair is added per feeder, and only for
                // components that are also in components_feeders. If no pairs result, no message
                // is built and the subject and text stay empty.
                foreach (var devicesComplianceSummaries in complianceSummariesPerComponent)
                {
                    List<uint> feeders_;
                    if (components_feeders.TryGetValue(devicesComplianceSummaries.Key, out feeders_))
                    {
                        foreach (var feeder_ in feeders_)
                        {
                            string feederName;
                            GetFeederName(devicesComplianceSummaries.Key, feeder_, out feederName);
                            complianceNames.Add(new Tuple<string, string>(devicesComplianceSummaries.Value.Item1, feederName));
                        }
                    }

                }


                if (complianceNames.Count > 0)
                {
                    base.GetEmailSMSNotificationMessageForEachComponent(complianceNames, _taskName, GetReportVersion(), triggerType, _taskState.Description, TASK_GROUP, ReportName, out emailSubjectPQZ, out emaiLSMS,
                           triggeringEvent, taskGuersSubject, timeOffset);
                }
            }
            else
            {
                // Otherwise only the summary names are listed, and a message is always built, even
                // when the list is empty.
                foreach (var nameFile in complianceSummariesPerComponent)
                {
                    eventsNames.Add(nameFile.Value.Item1);
                }
                base.GetEmailSMSNotificationMessage(eventsNames, _taskName, GetReportVersion(), triggerType, _taskState.Description, TASK_GROUP, ReportName, out emailSubjectPQZ, out emaiLSMS,
                       triggeringEvent, taskGuersSubject, timeOffset);
            }


            // The notification texts are stored on the task state before the final state change is
            // reported.
            _taskState.EmailNotificationMessage = emailSubjectPQZ;
            _taskState.SMSNotificationMessage = emaiLSMS;

            // Reports FinishedSuccessfully or FinishedWithErrors, with the composed description.
            HandleEngineStateChange(resultCode, _taskState.Description);
        }
        #endregion
    }
}
