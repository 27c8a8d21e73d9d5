/*
 * Base class for export tasks. It checks a task's configuration, sends each run to the subclass
 * method for its trigger type, and supplies the server round trips and point-count arithmetic
 * those runs share. The helpers connect through their signatures. GetCommonConfigurations yields
 * the time range, GMT offset, components and electrical maps. SetServerRequestConfigurations turns
 * parameters and a map into configuration and measurement lists. GetConfAndDataRecordsFromServer
 * sends those lists and returns the records. CreateStreamToConvert adds task metadata to the
 * records and wraps them in a container. Sections aim at 90,000 points and requests stay under
 * 100,000 points. Several methods replace the process-wide TimeFormatProvider on
 * LocalizationSettings.Instance, so the last one to run decides the format.
 */
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.Data.Triggers;
using TelroLor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FENROBEX.Data.Tasks.ExportDataTask
{
    /// <summary>
    /// Represent the base class for Export Data Task
    /// </summary>
    public abstract class ExportDataBaseTask : BaseTask
    {
        #region Constnats

        /// <summary>
        /// The pattern matches a "$" followed by one or more word characters. That is the same
        /// shape as the keys placed in _varToTaskParams, for example "$Task_Name".
        /// </summary>
        private const string VAR_XML_FORMAT = @"\$\w+";
        /// <summary>
        /// Nominal frequency used when the server gives none. TryGetFrequencyValueFromServer starts
        /// from this value and keeps it on any failure.
        /// </summary>
        private const double DEFAULT_FREQUENCY_VALUE = 50;
        /// <summary>
        /// Target point count per time section. The interval helpers divide it by samples per
        /// second to get a section length. For example, 5 samples per second gives 90,000 / 5 =
        /// 18,000 seconds per section.
        /// </summary>
        private const int NUMBER_OF_ALLOWED_POINTS_IN_SECTION = 90000;
        private static string FTP_PREFIX = "ftp://";
        /// <summary>
        /// Used together with the next constant. ValidateNumberOfPoints trims a request estimated
        /// above 100,000 points down to 100,000 − 5,000 = 95,000 points, which leaves a margin
        /// below the limit.
        /// </summary>
        private const long MAX_ALLOWED_POINTS_IN_REQUEST = 100 * 1000;
        private const long NUM_OF_POINTS_REDUCE_TO_BE_UNDER_MAX = 5 * 1000;
        private const long MAX_NUMBER_OF_POINTS_FOR_EXCEL = 1000 * 1000;
        private const string EVENT_LOG_SOURCE = "FENROBEX_Tasks";

        #endregion

        #region Fields

        /// <summary>
        /// Maps placeholder tokens such as "$Task_Type" to VarsToTaskParameters values. It is
        /// filled once, in the constructor, through InitializeVarsToTaskParams.
        /// </summary>
        private Dictionary<string, VarsToTaskParameters> _varToTaskParams;

        #endregion

        #region Protected Fields

        /// <summary>
        /// The nine characters are the ones Windows does not allow in file names. readonly fixes
        /// only the reference, so the contents of the list can still be changed.
        /// </summary>
        protected readonly List<char> _specialCharNotAllowed;
        protected Dictionary<string, long> _outputNameToEventID;

        #endregion

        #region C'tor

        public ExportDataBaseTask()
        {
            // Both fields are ready before any derived constructor body runs, because the base
            // constructor completes first.
            InitializeVarsToTaskParams();
            _specialCharNotAllowed = new List<char> { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };
        }

        #endregion

        #region Abstarct Methods

        /// <summary>
        /// Handle exception in task UI
        /// </summary>
        /// <param name="exceptionMessage"></param>
        protected abstract void HandleException(string exceptionMessage);
        /// <summary>
        /// Handle engine progress change, propagate the change UI object that represents this task
        /// </summary>
        /// <param name="engineProgress"></param>
        protected abstract void HanldeEngineProgressChange(double engineProgress);
        /// <summary>
        /// Get the running assembly directory name
        /// </summary>
        /// <returns></returns>
        protected abstract string GetAssemblyDirectoryName();
        /// <summary>
        /// Create default notification message
        /// </summary>
        /// <param name="componentsNames"></param>
        /// <param name="taskName"></param>
        /// <param name="addonVersion"></param>
        /// <param name="taskTriggerType"></param>
        /// <param name="taskStatus"></param>
        /// <returns></returns>
        protected abstract string CreateDefaultNotificationMessage(List<string> componentsNames, string taskName, string addonVersion, string taskTriggerType, string taskStatus);
        /// <summary>
        /// Request binary data from the server
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        protected abstract FENROBEXResponse RequestBinaryFromServer(FENROBEXRequest request);
        /// <summary>
        /// Run Event Base task
        /// </summary>
        /// <param name="taskConfiguration"></param>
        /// <returns></returns>
        protected abstract Dictionary<Guid, Tuple<string, List<string>>> RunEventBaseExportTask(ConfigurationParameterAndValueContainer taskConfiguration);
        /// <summary>
        /// Run Schedule task
        /// </summary>
        /// <param name="taskConfiguration"></param>
        /// <returns></returns>
        protected abstract Dictionary<Guid, Tuple<string, List<string>>> RunScheduleBaseExportTask(ConfigurationParameterAndValueContainer taskConfiguration);
        /// <summary>
        /// Run immediate task
        /// </summary>
        /// <param name="taskConfiguration"></param>
        /// <returns></returns>
        protected abstract Dictionary<Guid, Tuple<string, List<string>>> RunSingleBaseExportTask(ConfigurationParameterAndValueContainer taskConfiguration);
        /// <summary>
        /// Get task type group as string
        /// </summary>
        /// <returns></returns>
        protected abstract string GetTaskGroup();
        /// <summary>
        /// Get task type as string
        /// </summary>
        /// <returns></returns>
        protected abstract string GetTaskType();
        /// <summary>
        /// Get the events to event log from the task configurations
        /// </summary>
        /// <param name="taskConfiguration"></param>
        /// <param name="eventsList"></param>
        /// <param name="customEvents"></param>
        /// <param name="preMargin"></param>
        /// <param name="postMargin"></param>
        /// <returns></returns>
        protected abstract bool GetEventsToEventLogFromConfigurations(ConfigurationParameterAndValueContainer taskConfiguration, out List<EventClass> eventsList,
                                                                      out List<Tuple<EventClass, uint>> customEvents, out long preMargin, out long postMargin);
        #endregion

        #region Protected Methods

        /// <summary>
        /// Validate the configuration of the single trigger
        /// </summary>
        /// <param name="configs"> Input configuration </param>
        /// <returns> Null - if validation passes otherwise - feedback string </returns>
        protected string ValidateSingleTriggerConfigurations(ConfigurationParameterAndValueContainer configs)
        {
            // Immediate triggers need only the output-records-type checks. The result is null on
            // success, or else the enum name of the first missing key, or an error text.
            return ValidateOutputRecordsType(configs);
        }

        /// <summary>
        /// Validate the configuration of the schedule trigger
        /// </summary>
        /// <param name="configs"> Input configuration </param>
        /// <returns> Null - if validation passes otherwise - feedback string </returns>
        protected string ValidateScheduleTriggerConfigurations(ConfigurationParameterAndValueContainer configs)
        {
            // Schedule triggers go through the same output-records-type checks as immediate ones.
            return ValidateOutputRecordsType(configs);
        }

        /// <summary>
        /// Validate the configuration of the event base trigger
        /// </summary>
        /// <param name="configs"> Input configuration </param>
        /// <returns> Null - if validation passes otherwise - feedback string </returns>
        protected string ValidateEventBaseTriggerConfigurations(ConfigurationParameterAndValueContainer configs)
        {
            // Event-base triggers skip the output-records-type checks. They are validated only by
            // ValidateEventBaseParameters, which derived tasks may override.
            return ValidateEventBaseParameters(configs);
        }
        /// <summary>
        /// Get electrical map from server for each comp
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="comps"></param>
        /// <returns></returns>
        protected override Dictionary<Guid, SystemElectricalMappingByTime> GetElectricalMapFromServer(long startTime, long endTime, IEnumerable<Guid> comps)
        {
            // Result keyed by component ID. If a component is reported twice, the first map read
            // is kept.
            Dictionary<Guid, SystemElectricalMappingByTime> idToElectricalMap = new Dictionary<Guid, SystemElectricalMappingByTime>();
            // The catch only rethrows. Every failure below reaches the caller as thrown, including
            // the plain Exceptions with the messages raised here.
            try
            {
                FENROBEXRequest request = new FENROBEXRequest();
                // One parameter list, asking for the electrical mapping message as a string, is
                // shared by every component's record.
                StandardConfiguration stdConf = new StandardConfiguration(StandardConfigurationEnum.SystemElectricalMappingMessage, FENROBEXType.STRING);
                List<ConfigurationParameterBase> conParams = new List<ConfigurationParameterBase> { stdConf };
                // Adds one GetBaseConfigurationRecord per component, all covering the same
                // startTime..endTime window, batched into a single request. With no components,
                // the request is sent with no records and the dictionary comes back empty.
                foreach (Guid comp in comps)
                {
                    GetBaseConfigurationRecord mapConfRequest = new GetBaseConfigurationRecord(comp, new PQZDateTime(startTime), new PQZDateTime(endTime), conParams);
                    request.AddRecord(mapConfRequest);
                }
                FENROBEXResponse response = RequestFromServer(request);
                if (response == null)
                {
                    // A null response is treated as a lost connection and aborts the whole lookup.
                    throw new Exception("No connection to server");
                }
                // Each returned record must be a configuration record holding a readable map. The
                // first error record, record of another type, or unreadable map aborts the call,
                // so one bad component fails the lookup for all of them.
                foreach (FENROBEXRecordBase record in response.GetRecords())
                {
                    if (record is ErrorRecord)
                    {
                        throw new Exception("Error loading components from server");
                    }
                    BaseConfigurationRecord confRecord = record as BaseConfigurationRecord;
                    if (confRecord == null)
                    {
                        throw new Exception("Error loading components from server");
                    }
                    // System Electrical Mapping
                    SystemElectricalMappingByTime systemElectricalMapTimes = XMLSystemElectricalMappingUtils.ReadElectricalMappingMessage(confRecord.TimeToConfigurationContainerDictionary.First().Value.
                        GetConfigurationValue<string>(StandardConfigurationEnum.SystemElectricalMappingMessage));
                    // Only the first entry of TimeToConfigurationContainerDictionary is read. When
                    // the window spans several configuration times, the earliest stored map is
                    // used for the whole range. A null parse result counts as a load failure.
                    if (systemElectricalMapTimes == null)
                    {
                        throw new Exception("Error loading components from server");
                    }
                    // A duplicate ObjectID is skipped, which avoids the ArgumentException that
                    // Dictionary.Add would throw.
                    if (!idToElectricalMap.ContainsKey(confRecord.ObjectID.Value))
                    {
                        idToElectricalMap.Add(confRecord.ObjectID.Value, systemElectricalMapTimes);
                    }
                }
            }
            catch
            {
                throw;
            }
            return idToElectricalMap;
        }

        /// <summary>
        /// Run Export Task
        /// </summary>
        /// <param name="taskConfiguration"> configuration of task </param>
        /// <returns> List of outputs that the task created </returns>
        protected Dictionary<Guid, Tuple<string, List<string>>> RunExportTask(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            //update time format provider 
            string timeFormat;
            // If TriggerDateTimeFormat is present, the process-wide time format provider is
            // replaced with a custom-culture one; if not, the current provider stays.
            // GetCommonConfigurations also replaces this provider, so whichever runs last decides
            // the format.
            if (taskConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.TriggerDateTimeFormat, out timeFormat))
            {
                LocalizationSettings.LocalizationSettings.Instance.TimeFormatProvider = new CustomCultureDateTimeFormat(timeFormat);
            }

            // Runs outside the try below, as does the trigger-type read that follows. Exceptions
            // from either reach the caller without the "Failed to run due" prefix.
            GetTaskTriggerFromConfigurations(taskConfiguration);

            TaskTriggerType taskTriggerType = (TaskTriggerType)taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE);
            try
            {
                // Each supported trigger type goes to its subclass run method. The result maps a
                // component ID to a tuple of its name and its list of outputs, in the shape
                // GetOutputs builds.
                switch (taskTriggerType)
                {
                    case TaskTriggerType.EventBase:
                        {
                            return RunEventBaseExportTask(taskConfiguration);
                        }
                    case TaskTriggerType.Schedule:
                        {
                            return RunScheduleBaseExportTask(taskConfiguration);
                        }
                    case TaskTriggerType.Immediate:
                        {
                            return RunSingleBaseExportTask(taskConfiguration);
                        }
                    // Continuous shares the default branch, so it is rejected just like an unknown
                    // value. The exception is caught just below and rewrapped.
                    case TaskTriggerType.Continuous:
                    default:
                        {
                            throw new Exception("Task trigger not found or not supported");
                        }
                }
            }
            catch (Exception e)
            {
                // Every failure from the run methods becomes a new Exception whose message is
                // "Failed to run due: " followed by the original message. The original is not
                // attached as the inner exception. For example, an unsupported trigger yields
                // "Failed to run due: Task trigger not found or not supported".
                throw new Exception("Failed to run due: " + e.Message);
            }
        }

        /// <summary>
        /// Get an event base on event id
        /// </summary>
        /// <param name="compID"></param>
        /// <param name="eventID"></param>
        /// <returns></returns>
        protected EventBase GetEventFromEventID(Guid compID, long eventID)
        {
            // Builds a one-record request that looks up a single event of one component by its
            // system index.
            FENROBEXRequest request = new FENROBEXRequest();

            SystemIndexFilter systemIndexFilter = new SystemIndexFilter();
            StartEventFilter startEventFilter = new StartEventFilter(false);

            // The index filter holds exactly one value, so only an event with this exact ID can
            // match.
            systemIndexFilter.AddSingleValue(eventID);

            // Both filters sit in the same group, so a matching event must meet the index filter
            // and the start-event filter built with false.
            FiltersGroupContainer container = new FiltersGroupContainer();
            FiltersGroup eventGroup = new FiltersGroup();
            eventGroup.AddFilter(systemIndexFilter);
            eventGroup.AddFilter(startEventFilter);
            container.AddFilterGroup(eventGroup);

            // The window runs from PQZDateTime.MinValue to MaxValue, so only the filters narrow
            // the search. The limit of 1, applied per filter, asks for at most one event.
            GetEventsRecord eventsRecord = new GetEventsRecord(compID, PQZDateTime.MinValue.TicksTelroLor, PQZDateTime.MaxValue.TicksTelroLor,
                                                                EventRequestTypeEnum.AllEvents, 1, LimitTypeEnum.EachFilter, SegmentationTypeEnum.PQZYear, container);
            request.AddRecord(eventsRecord);

            // Any exception in the round trip is logged as an Error entry, and the method then
            // returns null. That includes a null response, which throws NullReferenceException
            // when GetRecord is called on it.
            try
            {
                EventsRecord eventRequestResult = RequestFromServer(request).GetRecord(0) as EventsRecord;
                // A first record that is not an EventsRecord, or an empty container, also returns
                // null, but nothing is logged.
                if (eventRequestResult != null)
                {
                    EventsContainer eventContainer = eventRequestResult.GetEventsContainer();
                    if (eventContainer.Count > 0)
                    {
                        return eventContainer.First();
                    }
                }
            }
            catch (Exception e)
            {
                WriteLog(e.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }

            return null;
        }

        /// <summary>
        /// Get a list of component names from server
        /// </summary>
        /// <param name="compsIDs"></param>
        /// <returns></returns>
        protected List<String> GetCompsNamesFromServer(IEnumerable<Guid> compsIDs)
        {
            // Stays null when no IDs are given or the response has no records. Callers must
            // therefore handle null as well as an empty list.
            List<String> compsNames = null;
            // One name parameter object is shared by every request record. The same object is
            // later used as the key when reading each reply.
            ConfigurationParameterBase compConfigParam = new StandardConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING);
            // Count() enumerates the sequence, so a lazy IEnumerable is walked here and again by
            // the foreach below.
            if (compsIDs != null && compsIDs.Count() > 0)
            {
                FENROBEXRequest reg = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
                foreach (Guid compID in compsIDs)
                {
                    GetInstantConfigurationRecord getCompConfigRecord = new GetInstantConfigurationRecord(compID);
                    getCompConfigRecord.AddCnfiguration(compConfigParam);
                    reg.AddRecord(getCompConfigRecord);
                }
                // Unlike GetElectricalMapFromServer, this goes through RequestBinaryFromServer. A
                // null response is not checked and throws NullReferenceException at GetRecords.
                FENROBEXResponse response = RequestBinaryFromServer(reg);
                List<FENROBEXRecordBase> responseRecords = response.GetRecords();
                if (responseRecords != null && responseRecords.Count > 0)
                {
                    compsNames = new List<string>();
                    // Records that are not instant configuration records, or that carry no name,
                    // are skipped. The result can therefore be shorter than the ID list, and its
                    // positions need not match the input. For example, three IDs where the second
                    // lacks a name yield two names.
                    foreach (FENROBEXRecordBase record in responseRecords)
                    {
                        InstantConfigurationRecord confRecord = record as InstantConfigurationRecord;
                        if (confRecord != null)
                        {
                            string compName;
                            if (confRecord.Configuration.TryGetConfigurationValue<string>(compConfigParam, out compName))
                            {
                                compsNames.Add(compName);
                            }
                        }
                    }
                }
            }
            return compsNames;
        }
        /// <summary>
        /// Validate basic data that must be in configuration of each task
        /// </summary>
        /// <param name="configs"></param>
        /// <returns></returns>
        protected string ValidateCommonConfigurations(ConfigurationParameterAndValueContainer configs)
        {
            //Task Trigger Type 
            if (!configs.Contains(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE))
            {
                // Checks run in a fixed order and return the enum name of the first missing key,
                // for example "TaskTriggerXML". Trigger-specific validation runs only once all six
                // keys are present.
                return StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE.ToString();
            }
            //Task Trigger
            if (!configs.Contains(StandardConfigurationEnum.TaskTriggerXML))
            {
                return StandardConfigurationEnum.TaskTriggerXML.ToString();
            }
            //Task Components And Channels
            if (!configs.Contains(StandardConfigurationEnum.STD_TASK_COMPONENTS_AND_TAGS))
            {
                return StandardConfigurationEnum.STD_TASK_COMPONENTS_AND_TAGS.ToString();
            }
            //GMT Offset
            if (!configs.Contains(StandardConfigurationEnum.ItemCreationUTCTime))
            {
                return StandardConfigurationEnum.ItemCreationUTCTime.ToString();
            }
            //Export Data Task Output Type
            if (!configs.Contains(StandardConfigurationEnum.STD_EXPORT_DATA_OUTPUT_RECORDS_TYPE))
            {
                return StandardConfigurationEnum.STD_EXPORT_DATA_OUTPUT_RECORDS_TYPE.ToString();
            }
            //Task Data Source
            if (!configs.Contains(StandardConfigurationEnum.TaskDataSource))
            {
                return StandardConfigurationEnum.TaskDataSource.ToString();
            }
            //  Validate Trigger
            return ValidateTrigger(configs);
        }
        /// <summary>
        /// Validate trigger
        /// </summary>
        /// <param name="configs"></param>
        /// <returns>The parameter that doesn't exist</returns>
        protected string ValidateTrigger(ConfigurationParameterAndValueContainer configs)
        {
            // Reads the trigger type without a Contains check. ValidateCommonConfigurations checks
            // that key before calling this, so a direct call needs the key to exist.
            TaskTriggerType taskTriggerType = (TaskTriggerType)configs.GetConfigurationValue<byte>(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE);
            string validationResult = null;
            switch (taskTriggerType)
            {
                case TaskTriggerType.EventBase:
                    {
                        validationResult =
                        ValidateEventBaseTriggerConfigurations(configs);
                        break;
                    }
                case TaskTriggerType.Schedule:
                    {
                        validationResult = ValidateScheduleTriggerConfigurations(configs);
                        break;
                    }
                case TaskTriggerType.Immediate:
                    {
                        validationResult = ValidateSingleTriggerConfigurations(configs);
                        break;
                    }
                // Continuous and unknown trigger types get an error text instead of a key name,
                // matching the rejection in RunExportTask.
                case TaskTriggerType.Continuous:
                default:
                    {
                        validationResult = "Error: Task trigger not supported";
                        break;
                    }
            }
            // An empty string from a validator counts as success and is turned into null, so
            // callers only need to test for null.
            if (!string.IsNullOrEmpty(validationResult))
            {
                return validationResult;
            }
            return null;
        }
        /// <summary>
        /// Validate electrical mapping per each componenet
        /// </summary>
        /// <param name="comps"></param>
        /// <param name="componentsElectricalMap"></param>
        /// <returns></returns>
        protected bool ValidateMappingPerEachComp(Dictionary<ComponentMeasurementPoint, string> comps, Dictionary<Guid, SystemElectricalMappingByTime> componentsElectricalMap)
        {
            // Every measurement point's SelectedCompID needs a non-null map entry, and the first
            // miss returns false. An empty comps dictionary returns true.
            foreach (ComponentMeasurementPoint comp in comps.Keys)
            {
                if (!componentsElectricalMap.ContainsKey(comp.SelectedCompID) || componentsElectricalMap[comp.SelectedCompID] == null)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Get an overview of settings from task
        /// </summary>
        /// <param name="taskConfiguration"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="GMTOffset"></param>
        /// <param name="waitForDatainHours"></param>
        /// <param name="componentsElectricalMap"></param>
        /// <param name="comps"></param>
        /// <param name="isOnlyOnTriggeredComponent"></param>
        /// <param name="eventSourceID"></param>
        protected void GetCommonConfigurations(ConfigurationParameterAndValueContainer taskConfiguration, out long startTime, out long endTime,
                                                out PQZTimeSpan GMTOffset, out double waitForDatainHours, out Dictionary<Guid, SystemElectricalMappingByTime> componentsElectricalMap,
                                                out Dictionary<ComponentMeasurementPoint, string> comps, bool isOnlyOnTriggeredComponent = false, Guid? eventSourceID = null)
        {
            // The order matters. The trigger is needed to read start and end, and the GMT offset
            // is looked up for the start time.
            TaskTriggerType taskTriggerType = (TaskTriggerType)taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE);
            IPQSTrigger trigger = GetTaskTriggerFromConfigurations(taskConfiguration);

            // Both values are zeroed and then set again through the out parameters of the next
            // call.
            startTime = 0;
            endTime = 0;
            ReadStartEndTimeFromTriggerConfigurations(taskTriggerType, taskConfiguration, trigger, out startTime, out endTime);
            GMTOffset = GetOffsetFromConfigurations(taskConfiguration, new PQZDateTime(startTime));


            // The four localization values are read without existence checks. They replace the
            // process-wide time format provider, overwriting any custom format that RunExportTask
            // set from TriggerDateTimeFormat.
            DateOrderEnum systemDateOrder = (DateOrderEnum)taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_DATE_TIME_DAY_MONTH_ORDER);
            TimeFormatEnum systemTimeFormat = (TimeFormatEnum)taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_TIME_FORMAT);
            string dateSeparator = taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_DATE_SEPERATOR);
            string timeSeparator = taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_LOCALIZATIONSETTINGS_TIME_SEPERATOR);
            LocalizationSettings.LocalizationSettings.Instance.TimeFormatProvider = new ManualDateTimeFormat(systemDateOrder, systemTimeFormat, dateSeparator, timeSeparator);

            waitForDatainHours = GetWaitForDataInHoursFromConfigurations(taskConfiguration);
            comps = GetTaskComponents(taskConfiguration);
            // Components are narrowed only when asked and when the source ID is present and not
            // Guid.Empty. For example, passing true with Guid.Empty keeps all configured
            // components.
            if (isOnlyOnTriggeredComponent && eventSourceID.HasValue && !eventSourceID.Value.Equals(Guid.Empty))
            {
                FilterComponentsBassedOnTriggeredEvent(ref comps, eventSourceID.Value);
            }
            // IDs are collected per measurement point, so a component with several points appears
            // several times. GetElectricalMapFromServer sends a record for each occurrence and
            // keeps one map per ID.
            List<Guid> compsID = new List<Guid>();
            foreach (ComponentMeasurementPoint compPoint in comps.Keys)
            {
                compsID.Add(compPoint.SelectedCompID);
            }
            //System elctrical mapping records from DB
            componentsElectricalMap = GetElectricalMapFromServer(startTime, endTime, compsID);
        }

        private void FilterComponentsBassedOnTriggeredEvent(ref Dictionary<ComponentMeasurementPoint, string> comps, Guid eventCompID)
        {
            // Keys are copied with ToList first, because removing from a Dictionary while
            // enumerating its live Keys throws InvalidOperationException. Points of every other
            // component are removed in place, so the caller's dictionary changes.
            foreach (ComponentMeasurementPoint comp in comps.Keys.ToList())
            {
                if (comp.SelectedCompID != eventCompID)
                {
                    comps.Remove(comp);
                }
            }
        }

        /// <summary>
        /// Try to extract the frequency channel from the system electrical mapping
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="systemElectricalMapping"></param>
        /// <returns> 0 - if there is no frquency channel, or the channel requested otherwise </returns>
        protected uint GetFreqChannelFromSystemElectricalMapping(long startTime, long endTime, SystemElectricalMappingByTime systemElectricalMapping)
        {
            // Returns the first channel, in dictionary enumeration order, whose first entry in
            // SortedList has type ElectricalFrequency. A channel with an empty SortedList makes
            // First() throw InvalidOperationException.
            foreach (KeyValuePair<uint, ChannelTypesSortedByTime> pair in systemElectricalMapping.ChannelTypeMapping)
            {
                if (pair.Value.SortedList.First().Type == ChannelTypeEnum.ElectricalFrequency)
                {
                    return pair.Key;
                }
            }
            return 0;
        }

        /// <summary>
        /// Request the frequency configuration from the server, the frequency value falls back to 50HZ.
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="id"></param>
        /// <param name="freq"></param>
        protected void TryGetFrequencyValueFromServer(long startTime, long endTime, Guid id, out double freq)
        {
            // The value stays at 50 when the server gives no nominal frequency. All exceptions
            // are swallowed.
            freq = DEFAULT_FREQUENCY_VALUE;

            try
            {
                //try to get Frequency from server
                List<ConfigurationParameterBase> confCfgParams = new List<ConfigurationParameterBase>();
                // Asks for the nominal frequency of the given component only, typed REAL4, in a
                // single-record request.
                StandardConfiguration confFrequency = new StandardConfiguration(StandardConfigurationEnum.STD_NOMINAL_FREQUENCY, FENROBEXType.REAL4);
                confCfgParams.Add(confFrequency);

                GetInstantConfigurationRecord confRecord = new GetInstantConfigurationRecord(id, confCfgParams);
                FENROBEXRequest reg = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
                reg.AddRecord(confRecord);
                FENROBEXResponse response = RequestBinaryFromServer(reg);

                // A null reply, an error record, a record of another type, or a missing value all
                // leave freq at the default. The two throws only jump to the empty catch.
                if (response == null || response.GetRecord(0) is ErrorRecord)
                {
                    throw new ArgumentException("Failed to get frequency from server");
                }

                var r = response.GetRecord(0) as InstantConfigurationRecord;
                if (r == null)
                {
                    throw new ArgumentException("Failed to get frequency from server");
                }
                double nominalFrequency;
                // Only a value that is actually present overrides the default of 50.
                if (r.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_NOMINAL_FREQUENCY, out nominalFrequency))
                {
                    freq = nominalFrequency;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Check if the list contain only one network number
        /// </summary>
        /// <param name="signalsPerNetworkFeeder"></param>
        /// <returns></returns>
        protected bool CheckOnlyOneNetworkInList(List<NetworkFeederMeasurementParameter> signalsPerNetworkFeeder)
        {
            // Example traces. Networks 0, 2, 2, 0 set the tracked value to 2 and return true.
            // Networks 1, 2 return false at the 2. Networks 2, 0, 3 skip the 0 and return false at
            // the 3. An empty list returns true.
            uint tempNetworkTYpe = 0; // 0 means - uninitialize

            foreach (NetworkFeederMeasurementParameter parameter in signalsPerNetworkFeeder)
            {
                if (parameter.NetworkNumber != tempNetworkTYpe)
                {
                    // the network is not uninitialize and not the type that we search:
                    if (tempNetworkTYpe == 0)
                    {
                        tempNetworkTYpe = parameter.NetworkNumber;
                    }
                    // the network number 0 means that all parameters collection without the default net 
                    else if (parameter.NetworkNumber != 0)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Calculate the tiem interval for the DB request with number of points less than 90000
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="id"></param>
        /// <param name="sync"></param>
        /// <returns>return the time interval</returns>
        protected long? CalculateTimeIntervalInSeconds(long startTime, long endTime, Guid id, SyncInterval sync)
        {
            // Syncs without a rate mapping return null, for example IS1YEAR. The value returned
            // below is the TicksTelroLor of a PQZTimeSpan, not a count of seconds.
            double? numOfSamplesEachSecond = CalculateNumberOfSamplesPerSecond(sync, startTime, endTime, id);
            if (!numOfSamplesEachSecond.HasValue)
            {
                return null;
            }

            double numOfPointsPerSecond = (double)numOfSamplesEachSecond;
            // Below one sample per second, the whole range becomes one section if it holds fewer
            // than 90,000 points. Otherwise a section spans 90,000 / rate seconds. For example,
            // IS1MIN over one day gives 1,440 points, so the full day is returned. Over twenty
            // years it gives about 10.5 million points, so a section lasts 5,400,000 seconds.
            if (numOfPointsPerSecond < 1)
            {
                //number of point is less than 1 - so choose the total time of sample as interval if it has less points than allowed
                PQZTimeSpan totalTime = PQZTimeSpan.FromPQZTicks(endTime - startTime);
                if (totalTime.TotalSeconds * numOfSamplesEachSecond.Value < NUMBER_OF_ALLOWED_POINTS_IN_SECTION)
                {
                    totalTime = PQZTimeSpan.FromPQZTicks((endTime - startTime));
                    return totalTime.TicksTelroLor;
                }
                else
                {
                    totalTime = PQZTimeSpan.FromSeconds(((double)NUMBER_OF_ALLOWED_POINTS_IN_SECTION / numOfSamplesEachSecond.Value));
                    return totalTime.TicksTelroLor;
                }
            }
            else
            {
                // At one sample per second or more, a section is 90,000 / rate seconds. For
                // example, IS200MS at 5 per second gives 18,000 seconds, and ISCYC at 50 Hz (rate
                // 100) gives 900 seconds.
                return PQZTimeSpan.FromSeconds(((double)NUMBER_OF_ALLOWED_POINTS_IN_SECTION / numOfPointsPerSecond)).TicksTelroLor;
            }
        }

        /// <summary>
        /// Calculate the time interval from the calculation base
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="id"></param>
        /// <param name="compParams"></param>
        /// <returns>return the time interval</returns>
        protected long CalculateTimeIntervalFromCalcBase(long startTime, long endTime, Guid id, List<MeasurementParameterBase> compParams)
        {
            // Only the first parameter's calculation base decides the interval. A null or empty
            // list returns 0.
            CalculationBase? calcBase = null;
            if (compParams != null && compParams.Count > 0)
            {
                calcBase = compParams[0].CalcultionBase;
            }
            if (!calcBase.HasValue)
            {
                return 0;
            }
            CalculationBase calc = calcBase.Value;

            // For example, B200MS gives 5 samples per second, so the section is 18,000 seconds of
            // ticks. BCYC at 50 Hz gives 50 per second and 1,800 seconds.
            double numOfPointsInSecond = CalculateNumberOfSamplesInSecondFromCalcBase(startTime, endTime, id, calc);
            return PQZTimeSpan.FromSeconds(((double)NUMBER_OF_ALLOWED_POINTS_IN_SECTION / numOfPointsInSecond)).TicksTelroLor;
        }

        /// <summary>
        /// Set configuration for sending a request to the server
        /// </summary>
        /// <param name="networkFeederParameters"></param>
        /// <param name="channelParameters"></param>
        /// <param name="customParameters"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="sync"></param>
        /// <param name="componentElectricalMap"></param>
        /// <param name="confParams"></param>
        /// <param name="allParamsWithSync"></param>
        /// <param name="wishNumOfPoints"></param>
        protected void SetServerRequestConfigurations(List<NetworkFeederMeasurementParameter> networkFeederParameters, List<ChannelMeasurementParameter> channelParameters, List<CustomMeasurementParameter> customParameters,
                                                    long startTime, long endTime, SyncInterval sync, SystemElectricalMappingByTime componentElectricalMap,
                                                    out List<ConfigurationParameterBase> confParams, out List<MeasurementParameterBase> allParamsWithSync, out int wishNumOfPoints)
        {
            // Every out value is assigned on every path. wishNumOfPoints stays 0 unless the energy
            // branch below runs.
            confParams = new List<ConfigurationParameterBase>();
            wishNumOfPoints = 0;
            // Channels come from two sources. Some are derived by GetNeededChannelsFromCompSignals
            // from the network-feeder signals and the electrical map; the rest are the explicit
            // channel parameters. A channel listed in both is added twice.
            List<uint> channelsToUse = new List<uint>();
            List<uint> analogChannelsToUse = new List<uint>();
            if (networkFeederParameters != null && networkFeederParameters.Count > 0)
            {
                channelsToUse.AddRange(GetNeededChannelsFromCompSignals(networkFeederParameters, componentElectricalMap, startTime, endTime));
            }
            if (channelParameters != null && channelParameters.Count > 0)
            {
                foreach (var param in channelParameters)
                {
                    channelsToUse.Add(param.ChannelNumber);
                    // PMU angle and PMU frequency channels also go into the analog list, which
                    // adds a ChannelName configuration for them.
                    if (param.Group == Group.PmuAngle || param.Group == Group.PmuFreq)
                    {
                        analogChannelsToUse.Add(param.ChannelNumber);
                    }
                }
            }

            // Resulting order in confParams: five settings per channel; then nominal frequency,
            // name and hardware name; then names of the PMU channels; then one more
            // nominal-frequency entry.
            AddChannelsConfigurations(ref confParams, channelsToUse);
            AddAnalogChannelsConfigurations(ref confParams, analogChannelsToUse);
            confParams.Add(new StandardConfiguration(StandardConfigurationEnum.STD_NOMINAL_FREQUENCY, FENROBEXType.REAL4));

            if (IsParametersContainsEnergyParams(networkFeederParameters))
            {
                //special request with sync 19 - every 2500 points energy is calculated so the request for 90000 points overflow the energy calculation
                allParamsWithSync = new List<MeasurementParameterBase>();
                foreach (NetworkFeederMeasurementParameter netParam in networkFeederParameters)
                {
                    // Clones keep the caller's parameters unchanged while their sync is forced to
                    // ISN.
                    MeasurementParameterBase param = netParam.Clone() as MeasurementParameterBase;
                    param.SyncInterval = new SyncInterval(IntervalSynchronized.ISN);
                    allParamsWithSync.Add(param);
                    PQZTimeSpan totalTime = PQZTimeSpan.FromPQZTicks(endTime - startTime);
                    // For example, a one-hour range with a 600-second sync gives 3600 / 600 = 6
                    // points. A range shorter than one interval truncates to 0 and is raised to 1.
                    // The same value is computed on every pass of the loop. On this path the list
                    // holds network-feeder parameters only.
                    wishNumOfPoints = (int)(totalTime.TotalSeconds / sync.TimeIntervalInSec);
                    if (wishNumOfPoints == 0)
                    {
                        wishNumOfPoints = 1;
                    }
                }
            }
            else
            {
                // With no network-feeder list, the result is empty even when channel or custom
                // parameters were given. Otherwise CreateParamsListWithSync clones all three
                // lists, so channelParameters and customParameters must then be non-null.
                if (networkFeederParameters != null)
                {
                    allParamsWithSync = CreateParamsListWithSync(networkFeederParameters, channelParameters, customParameters, sync);
                }
                else
                {
                    allParamsWithSync = new List<MeasurementParameterBase>();
                }
            }
        }
        /// <summary>
        /// Set the request parameter for multiple components
        /// </summary>
        /// <param name="networkFeederParameters"></param>
        /// <param name="channelParameters"></param>
        /// <param name="customParameters"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="sync"></param>
        /// <param name="componentElectricalMap"></param>
        /// <param name="confParams"></param>
        /// <param name="allParamsWithSync"></param>
        /// <param name="wishNumOfPoints"></param>
        protected void SetServerRequestConfigurationsForMultiComponents(List<List<NetworkFeederMeasurementParameter>> networkFeederParameters, List<List<ChannelMeasurementParameter>> channelParameters, List<List<CustomMeasurementParameter>> customParameters,
                                                                        long startTime, long endTime, SyncInterval sync, List<SystemElectricalMappingByTime> componentElectricalMap,
                                                                        out List<List<ConfigurationParameterBase>> confParams, out List<List<MeasurementParameterBase>> allParamsWithSync, out int wishNumOfPoints)
        {
            // All lists are parallel by index: entry i of each input and output belongs to
            // componentElectricalMap[i]. Every non-null input list must therefore have at least as
            // many entries as the map list. wishNumOfPoints is always 0 here, and the energy case
            // of SetServerRequestConfigurations does not apply.
            confParams = new List<List<ConfigurationParameterBase>>();
            allParamsWithSync = new List<List<MeasurementParameterBase>>();
            wishNumOfPoints = 0;

            for (int i = 0; i < componentElectricalMap.Count; i++)
            {
                List<ConfigurationParameterBase> tempConfParams = new List<ConfigurationParameterBase>();
                confParams.Add(tempConfParams);
                List<uint> channelsToUse = new List<uint>();
                List<uint> analogChannelsToUse = new List<uint>();
                // Null and empty checks cover only the outer lists. A null inner list for one
                // component throws when enumerated.
                if (networkFeederParameters != null && networkFeederParameters.Count > 0)
                {
                    channelsToUse.AddRange(GetNeededChannelsFromCompSignals(networkFeederParameters[i], componentElectricalMap[i], startTime, endTime));
                }
                if (channelParameters != null && channelParameters.Count > 0)
                {
                    foreach (var param in channelParameters[i])
                    {
                        channelsToUse.Add(param.ChannelNumber);
                        if (param.Group == Group.PmuAngle || param.Group == Group.PmuFreq)
                        {
                            analogChannelsToUse.Add(param.ChannelNumber);
                        }
                    }
                }

                AddChannelsConfigurations(ref tempConfParams, channelsToUse);
                AddAnalogChannelsConfigurations(ref tempConfParams, analogChannelsToUse);
                tempConfParams.Add(new StandardConfiguration(StandardConfigurationEnum.STD_NOMINAL_FREQUENCY, FENROBEXType.REAL4));
            }

            // If any of the three outer lists is non-null, all three are indexed for every
            // component, so they must be supplied together.
            if (networkFeederParameters != null || channelParameters != null || customParameters != null)
            {
                for (int i = 0; i < componentElectricalMap.Count; i++)
                {
                    List<MeasurementParameterBase> tempAllParamsWithSync = CreateParamsListWithSync(networkFeederParameters[i], channelParameters[i], customParameters[i], sync);
                    allParamsWithSync.Add(tempAllParamsWithSync);
                }
            }
        }

        private bool IsParametersContainsEnergyParams(List<NetworkFeederMeasurementParameter> networkFeederParameters)
        {
            if (networkFeederParameters == null)
            {
                return false;
            }
            return networkFeederParameters.Where(x => x.Group == Group.Energy || x.Group == Group.PowerK || x.Group == Group.PowerL ||
                                                        x.Group == Group.PowerBlondelK || x.Group == Group.PowerBlondelL).Count() > 0;
        }
        /// <summary>
        /// Send a request to the server about conf and data
        /// </summary>
        /// <param name="componentID"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="isForceBinaryNeeded"></param>
        /// <param name="measurementsParams"></param>
        /// <param name="confParams"></param>
        /// <param name="wishNumOfPoints"></param>
        /// <param name="confRecord"></param>
        /// <param name="dataRecord"></param>
        protected void GetConfAndDataRecordsFromServer(Guid componentID, long startTime, long endTime, bool isForceBinaryNeeded,
                                                         List<MeasurementParameterBase> measurementsParams, List<ConfigurationParameterBase> confParams, int wishNumOfPoints,
                                                         out InstantConfigurationRecord confRecord, out BaseDataRecord dataRecord)
        {
            // The configuration record is added before the data record, and the reads below depend
            // on that order. Index 0 must be configuration, index 1 must be data or an error, and
            // exactly two records must come back.
            try
            {
                long start = startTime;
                long end = endTime;
                uint? OPMDefaultTimeZoneID;
                long OPMDefaultTimeZoneOffset;
                // The default time zone ID and UTC offset from LocalizationSettingsUtils are
                // passed with the data request.
                LocalizationSettingsUtils.GetTimeZoneIDAndUTCOffset(out OPMDefaultTimeZoneID, out OPMDefaultTimeZoneOffset);

                CalculationTypeEnum calcType = CalculationTypeEnum.AUTOMATIC;
                // Forcing binary sends FORCE_RAW_DATA; otherwise AUTOMATIC is sent.
                if (isForceBinaryNeeded)
                {
                    calcType = CalculationTypeEnum.FORCE_RAW_DATA;
                }

                GetBaseDataRecord dataRequestRecord = new GetBaseDataRecord(componentID, start, end, measurementsParams, calcType, wishNumOfPoints, OPMDefaultTimeZoneOffset,
                                                                            null, false, OPMDefaultTimeZoneID);
                GetInstantConfigurationRecord confRequestRecord = new GetInstantConfigurationRecord(componentID, confParams);
                FENROBEXRequest reg = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
                reg.AddRecord(confRequestRecord);
                reg.AddRecord(dataRequestRecord);
                FENROBEXResponse response = RequestBinaryFromServer(reg);

                if (response == null || response.RecordsCount != 2)
                {
                    throw new ArgumentException("Failed to get configurations and data from server");
                }

                confRecord = response.GetRecord(0) as InstantConfigurationRecord;
                if (confRecord == null)
                {
                    throw new ArgumentException("Failed to get configurations from server");
                }

                // An error record in the data slot becomes the exception message, through its
                // Status.
                ErrorRecord errorRecord = response.GetRecord(1) as ErrorRecord;
                if (errorRecord != null)
                {
                    throw new ArgumentException(errorRecord.Status.ToString());
                }

                dataRecord = response.GetRecord(1) as BaseDataRecord;
                if (dataRecord == null)
                {
                    throw new ArgumentException("Failed to get data from server");
                }
            }
            catch (Exception e)
            {
                // Every failure, including the ones thrown above, leaves both outs null. It is
                // then rethrown as a new ArgumentException carrying only the message, so the
                // original type and stack trace are lost.
                dataRecord = null;
                confRecord = null;
                throw new ArgumentException(e.Message);
            }
        }

        /// <summary>
        /// Send a request to the server about conf
        /// </summary>
        /// <param name="componentID"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="confParams"></param>
        /// <param name="confRecord"></param>
        protected void GetConfAndDataRecordsFromServerForEventSummary(Guid componentID, long startTime, long endTime, List<ConfigurationParameterBase> confParams,
                                                         out InstantConfigurationRecord confRecord)
        {
            try
            {
                uint? OPMDefaultTimeZoneID;
                long OPMDefaultTimeZoneOffset;
                LocalizationSettingsUtils.GetTimeZoneIDAndUTCOffset(out OPMDefaultTimeZoneID, out OPMDefaultTimeZoneOffset);


                // Only a configuration record is requested, so exactly one record must come back.
                GetInstantConfigurationRecord confRequestRecord = new GetInstantConfigurationRecord(componentID, confParams);
                FENROBEXRequest reg = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
                reg.AddRecord(confRequestRecord);
                FENROBEXResponse response = RequestBinaryFromServer(reg);

                if (response == null || response.RecordsCount != 1)
                {
                    throw new ArgumentException("Failed to get configurations and data from server");
                }

                confRecord = response.GetRecord(0) as InstantConfigurationRecord;
                if (confRecord == null)
                {
                    throw new ArgumentException("Failed to get configurations from server");
                }
            }
            catch (Exception e)
            {
                // Failures null the out record and are rethrown as ArgumentException carrying the
                // message only, as in GetConfAndDataRecordsFromServer.
                confRecord = null;
                throw new ArgumentException(e.Message);
            }
        }
        /// <summary>
        /// Send a request to the server about conf and data for multiple components
        /// </summary>
        /// <param name="componentID"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="isForceBinaryNeeded"></param>
        /// <param name="measurementsParams"></param>
        /// <param name="confParams"></param>
        /// <param name="wishNumOfPoints"></param>
        /// <param name="frequency"></param>
        /// <param name="confRecords"></param>
        /// <param name="dataRecords"></param>
        protected void GetConfAndDataRecordsFromServerForMultiComponents(List<Guid> componentID, long startTime, long endTime, bool isForceBinaryNeeded,
                                                         List<List<MeasurementParameterBase>> measurementsParams, List<List<ConfigurationParameterBase>> confParams, 
                                                         int wishNumOfPoints, double frequency,
                                                         out List<InstantConfigurationRecord> confRecords, out List<BaseDataRecord> dataRecords)
        {
            // The outputs start as empty lists and are replaced by null on any failure.
            confRecords = new List<InstantConfigurationRecord>();
            dataRecords = new List<BaseDataRecord>();
            try
            {
                long start = startTime;
                long end = endTime;
                uint? OPMDefaultTimeZoneID;
                long OPMDefaultTimeZoneOffset;
                LocalizationSettingsUtils.GetTimeZoneIDAndUTCOffset(out OPMDefaultTimeZoneID, out OPMDefaultTimeZoneOffset);

                CalculationTypeEnum calcType = CalculationTypeEnum.AUTOMATIC;
                if (isForceBinaryNeeded)
                {
                    calcType = CalculationTypeEnum.FORCE_RAW_DATA;
                }

                FENROBEXRequest reg = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);

                // The first parameter of the first component sets the reference sync. An empty
                // outer or inner list makes First() throw before any request is sent. Cycle-based
                // durations use the frequency argument.
                SyncInterval firstSync = measurementsParams.First().First().SyncInterval;
                double syncDurationInSec = GetSyncDurationInSec(measurementsParams, frequency, firstSync);
               
                for (int i = 0; i < componentID.Count; i++)
                {
                    // With more than one component and a nonzero duration, every parameter of
                    // every component gets a SyncInterval built from that duration. This changes
                    // the parameter objects the caller passed in. For example, a first sync of
                    // IS10MIN sets 600 seconds everywhere, while a single component keeps its own
                    // syncs.
                    if (componentID.Count > 1 && syncDurationInSec != 0)
                    {
                        //set all parameters in this comp to the sync of the first parameter
                        SyncInterval minSync = new SyncInterval(syncDurationInSec);
                        for (int j = 0; j < measurementsParams[i].Count; j++)
                        {
                            measurementsParams[i][j].SyncInterval = minSync;
                        }
                    }
                    // Each component adds its configuration record and then its data record, so
                    // the response alternates in that order.
                    GetBaseDataRecord dataRequestRecord = new GetBaseDataRecord(componentID[i], start, end, measurementsParams[i], calcType, wishNumOfPoints, OPMDefaultTimeZoneOffset,
                                                                                null, false, OPMDefaultTimeZoneID);
                    GetInstantConfigurationRecord confRequestRecord = new GetInstantConfigurationRecord(componentID[i], confParams[i]);
                    reg.AddRecord(confRequestRecord);
                    reg.AddRecord(dataRequestRecord);
                }

                FENROBEXResponse response = RequestBinaryFromServer(reg);

                // Two records are expected per component, in request order. For example, three
                // components need six records, read as the pairs (0,1), (2,3) and (4,5).
                if (response == null || response.RecordsCount != componentID.Count * 2)
                {
                    throw new ArgumentException("Failed to get configurations and data from server");
                }

                for (int i = 0; i < response.RecordsCount; i = i + 2)
                {
                    // The even index holds the configuration, and the following odd index holds
                    // data or an error.
                    InstantConfigurationRecord confRecord = response.GetRecord(i) as InstantConfigurationRecord;
                    if (confRecord == null)
                    {
                        throw new ArgumentException("Failed to get configurations from server");
                    }
                    confRecords.Add(confRecord);

                    ErrorRecord errorRecord = response.GetRecord(i + 1) as ErrorRecord;
                    if (errorRecord != null)
                    {
                        throw new ArgumentException(errorRecord.Status.ToString());
                    }

                    BaseDataRecord dataRecord = response.GetRecord(i + 1) as BaseDataRecord;
                    if (dataRecord == null)
                    {
                        throw new ArgumentException("Failed to get data from server");
                    }
                    dataRecords.Add(dataRecord);
                }
            }
            catch (Exception e)
            {
                // On failure both outs become null, and the message is rethrown as
                // ArgumentException.
                dataRecords = null;
                confRecords = null;
                throw new ArgumentException(e.Message);
            }
        }

        private static double GetSyncDurationInSec(List<List<MeasurementParameterBase>> measurementsParams, double frequency, SyncInterval sync)
        {
            // Returns seconds per interval for a sync value. Values without a case, such as ISN or
            // ISX, return 0, and the multi-component request then leaves parameter syncs
            // unchanged.
            double syncDurationInSec = 0;

            switch (sync.SyncIntervalEnum)
            {
                // Calendar syncs use fixed spans: IS1YEAR is 2 × 365 days, IS1MONTH 60 days,
                // IS1WEEK 14 days and IS1DAY 2 days. From IS2HOUR down, each value equals the span
                // in its name.
                case IntervalSynchronized.IS1YEAR:
                    syncDurationInSec = (double)2 * 365 * 24 * 3600;
                    break;
                case IntervalSynchronized.IS1MONTH:
                    syncDurationInSec = (double)60 * 24 * 3600;
                    break;
                case IntervalSynchronized.IS1WEEK:
                    syncDurationInSec = (double)14 * 24 * 3600;
                    break;
                case IntervalSynchronized.IS1DAY:
                    syncDurationInSec = (double)2 * 24 * 3600;
                    break;
                case IntervalSynchronized.IS2HOUR:
                    syncDurationInSec = (double)2 * 3600;
                    break;
                case IntervalSynchronized.IS1HOUR:
                    syncDurationInSec = (double)3600;
                    break;
                case IntervalSynchronized.IS30MIN:
                    syncDurationInSec = (double)30 * 60;
                    break;
                case IntervalSynchronized.IS15MIN:
                    syncDurationInSec = (double)15 * 60;
                    break;
                case IntervalSynchronized.IS10MIN:
                    syncDurationInSec = (double)10 * 60;
                    break;
                case IntervalSynchronized.IS5MIN:
                    syncDurationInSec = (double)5 * 60;
                    break;
                case IntervalSynchronized.IS3MIN:
                    syncDurationInSec = (double)3 * 60;
                    break;
                case IntervalSynchronized.IS1MIN:
                    syncDurationInSec = 60;
                    break;
                case IntervalSynchronized.IS30SEC:
                    syncDurationInSec = 30;
                    break;
                case IntervalSynchronized.IS10SEC:
                    syncDurationInSec = 10;
                    break;
                case IntervalSynchronized.IS5SEC:
                    syncDurationInSec = 5;
                    break;
                case IntervalSynchronized.IS1SEC:
                    syncDurationInSec = 1;
                    break;
                case IntervalSynchronized.IS3SEC://3 second
                    syncDurationInSec = 3;
                    break;
                case IntervalSynchronized.IS200MS://0.2 sec
                    syncDurationInSec = 0.2;
                    break;
                // Cycle-based syncs divide one period of the given frequency by the points per
                // cycle. At 50 Hz, ISCYC is 0.02 s, ISHC 0.01 s, IS16PC 0.00125 s and IS1024PC
                // about 0.0000195 s.
                case IntervalSynchronized.ISCYC:
                    syncDurationInSec = 1 / frequency;
                    break;
                case IntervalSynchronized.ISHC:
                    syncDurationInSec = 1 / (frequency * 2);
                    break;
                case IntervalSynchronized.IS16PC:
                    syncDurationInSec = 1 / (frequency * 16);
                    break;
                case IntervalSynchronized.IS32PC:
                    syncDurationInSec = 1 / (frequency * 32);
                    break;
                case IntervalSynchronized.IS64PC:
                    syncDurationInSec = 1 / (frequency * 64);
                    break;
                case IntervalSynchronized.IS128PC:
                    syncDurationInSec = 1 / (frequency * 128);
                    break;
                case IntervalSynchronized.IS256PC:
                    syncDurationInSec = 1 / (frequency * 256);
                    break;
                case IntervalSynchronized.IS512PC:
                    syncDurationInSec = 1 / (frequency * 512);
                    break;
                case IntervalSynchronized.IS1024PC:
                    syncDurationInSec = 1 / (frequency * 1024);
                    break;
            }

            return syncDurationInSec;
        }

        /// <summary>
        /// Create a stream to convert - conf and data with a GMT offset
        /// </summary>
        /// <param name="startTime">Request start time</param>
        /// <param name="endTime">Request end time</param>
        /// <param name="PQZOffset">The GMT offset</param>
        /// <param name="taskSelectedTimeZone">The name of the "response" time zone</param>
        /// <param name="componentElectricalMap">Component electrical mapping (for configuration)</param>
        /// <param name="confRecord">Configuration to insert</param>
        /// <param name="dataRecord">Data to insert</param>
        /// <returns>The input stream</returns>
        protected FENROBEXRecordsContainer CreateStreamToConvert(long startTime, long endTime, PQZTimeSpan PQZOffset,
            string taskSelectedTimeZone, SystemElectricalMappingByTime componentElectricalMap, InstantConfigurationRecord confRecord, BaseDataRecord dataRecord)
        {
            // Returns null when there is no data record. Otherwise the container holds the data
            // record first and, if one is given, the configuration record after it.
            FENROBEXRecordsContainer stream = null;
            if (dataRecord != null)
            {
                stream = new FENROBEXRecordsContainer();
                stream.AddRecord(dataRecord);
                if (confRecord != null)
                {
                    // Start and end are shifted by the offset. For example, with an offset of +2
                    // hours, a UTC range of 00:00–06:00 is stored as 02:00–08:00.
                    long actualStartTime = startTime + PQZOffset.TicksTelroLor;
                    long actualEndTime = endTime + PQZOffset.TicksTelroLor;
                    // The configuration record is enriched in place. It gains the shifted task
                    // times, the offset's tick count under GMTOffsetInSec, the selected time zone
                    // name and the electrical map as XML.
                    confRecord.Configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_START_TIME, new PQZDateTime(actualStartTime));
                    confRecord.Configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_END_TIME, new PQZDateTime(actualEndTime));
                    confRecord.Configuration.AddParamWithValue(StandardConfigurationEnum.GMTOffsetInSec, PQZOffset.TicksTelroLor);
                    confRecord.Configuration.AddParamWithValue(StandardConfigurationEnum.STD_COMPONENT_SELECTED_TIME_ZONE_STRING, taskSelectedTimeZone);
                    string stringXmlMap = XMLSystemElectricalMappingUtils.WriteToXMLString(componentElectricalMap, true);
                    confRecord.Configuration.AddParamWithValue(StandardConfigurationEnum.SystemElectricalMappingXML, stringXmlMap);
                    stream.AddRecord(confRecord);
                }
            }
            return stream;
        }

        /// <summary>
        /// Create a stream to convert - conf and data with a GMT offset
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="PQZOffset"></param>
        /// <param name="taskSelectedTimeZone"></param>
        /// <param name="componentElectricalMap"></param>
        /// <param name="confRecord"></param>
        /// <returns>The input stream</returns>
        protected FENROBEXRecordsContainer CreateStreamToConvertForEventSummary(long startTime, long endTime, PQZTimeSpan PQZOffset,
            string taskSelectedTimeZone, SystemElectricalMappingByTime componentElectricalMap, InstantConfigurationRecord confRecord)
        {
            // Unlike CreateStreamToConvert, this always returns a container, which is empty when
            // confRecord is null. The enrichment of the configuration record is the same.
            FENROBEXRecordsContainer stream = new FENROBEXRecordsContainer();
            if (confRecord != null)
            {
                long actualStartTime = startTime + PQZOffset.TicksTelroLor;
                long actualEndTime = endTime + PQZOffset.TicksTelroLor;
                confRecord.Configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_START_TIME, new PQZDateTime(actualStartTime));
                confRecord.Configuration.AddParamWithValue(StandardConfigurationEnum.STD_TASK_END_TIME, new PQZDateTime(actualEndTime));
                confRecord.Configuration.AddParamWithValue(StandardConfigurationEnum.GMTOffsetInSec, PQZOffset.TicksTelroLor);
                confRecord.Configuration.AddParamWithValue(StandardConfigurationEnum.STD_COMPONENT_SELECTED_TIME_ZONE_STRING, taskSelectedTimeZone);
                string stringXmlMap = XMLSystemElectricalMappingUtils.WriteToXMLString(componentElectricalMap, true);
                confRecord.Configuration.AddParamWithValue(StandardConfigurationEnum.SystemElectricalMappingXML, stringXmlMap);
                stream.AddRecord(confRecord);
            }
            return stream;
        }

        /// <summary>
        /// Cut the points of the data that were already written to file so there won't be dulicate.
        /// </summary>
        /// <param name="dataRecord"></param>
        /// <param name="lastDataTimeStamp"></param>
        protected void CutValuesThatAlredyWritenToFile(ref BaseDataRecord dataRecord, PQZDateTime? lastDataTimeStamp)
        {
            // Nothing is cut without a previous timestamp or when there are no points.
            if (!lastDataTimeStamp.HasValue || dataRecord == null || dataRecord.DataTimeStamps.Count == 0)
            {
                return;
            }
            int pointIndexToCutFrom = 0;
            // Finds the first point not earlier than lastDataTimeStamp, so timestamps must be in
            // ascending order. A point equal to it is kept. For example, stamps 10, 20, 30 with
            // last = 20 stop at index 1 and drop only 10; with last = 40, all three are dropped.
            for (; pointIndexToCutFrom < dataRecord.DataTimeStamps.Count &&
                dataRecord.DataTimeStamps[pointIndexToCutFrom] < lastDataTimeStamp.Value; pointIndexToCutFrom++)
            {
            }
            if (pointIndexToCutFrom > 0)
            {
                dataRecord.DataTimeStamps.RemoveRange(0, pointIndexToCutFrom);
                // The same count is removed from every non-empty value list, so values stay
                // aligned with their timestamps. Each such list must hold at least that many
                // entries.
                foreach (MeasurementParameterBase param in dataRecord.MeasurementContainer.GetAllMeasurementsParameter())
                {
                    if (dataRecord.MeasurementContainer.GetMeasurementValue(param).MeasurementValues != null &&
                        dataRecord.MeasurementContainer.GetMeasurementValue(param).MeasurementValues.Count > 0)
                    {
                        dataRecord.MeasurementContainer.GetMeasurementValue(param).MeasurementValues.RemoveRange(0, pointIndexToCutFrom);
                    }
                }
            }
        }

        /// <summary>
        /// Move Output file to today folder
        /// </summary>
        /// <param name="defaultFolderPath"> Absolute path of the new directory </param>
        /// <param name="filePath"> Absolute path of the output file </param>
        protected string MoveOutputFilesToDefaultFolder(string defaultFolderPath, string filePath)
        {
            // If the source file does not exist, nothing moves, but the computed target path is
            // still returned.
            string newOutputFilePath = filePath;
            try
            {
                string fileName = Path.GetFileName(filePath);
                newOutputFilePath = defaultFolderPath + Path.DirectorySeparatorChar + fileName;
                if (System.IO.File.Exists(filePath))
                {
                    //change file name until it's unique
                    while (System.IO.File.Exists(newOutputFilePath))
                    {
                        // GetNextFileFullName is applied until the target path is free, so an
                        // existing file in the folder is not replaced.
                        newOutputFilePath = GetNextFileFullName(newOutputFilePath);
                    }

                    //move to new location
                    System.IO.File.Move(filePath, newOutputFilePath);
                }
            }
            catch (Exception)
            {
            }

            // Exceptions are swallowed. If the move fails, the returned path is the computed
            // target, not where the file still lies.
            return newOutputFilePath;
        }

        /// <summary>
        /// Validate the number of points we will attemp to get in the GetBaseData request
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="parameter"></param>
        protected void ValidateNumberOfPoints(long startTime, ref long endTime, MeasurementParameterBase parameter)
        {
            // For example, a 1-second sync over 200,000 seconds is estimated at 200,000 points,
            // above 100,000. The span per point is the range divided by 200,000, and multiplying
            // by 95,000 moves endTime to start plus 95,000 seconds. The per-point span is
            // truncated to whole ticks before the multiplication. A range within the limit keeps
            // its endTime.
            long wishPointsNumber = GetRequestedNumOfPointsFromParameter(startTime, endTime, parameter);
            if (wishPointsNumber > MAX_ALLOWED_POINTS_IN_REQUEST)
            {
                long reducedInterval = endTime - startTime;
                reducedInterval = (long)((double)reducedInterval / (double)wishPointsNumber);
                reducedInterval *= (MAX_ALLOWED_POINTS_IN_REQUEST - NUM_OF_POINTS_REDUCE_TO_BE_UNDER_MAX);
                endTime = startTime + reducedInterval;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Validate the configurations of export data task type
        /// </summary>
        /// <param name="configs"> Input configuration </param>
        /// <returns> Null - if validation passes otherwise - feedback string </returns>
        protected string ValidateOutputRecordsType(ConfigurationParameterAndValueContainer configs)
        {
            // A missing key returns its enum name. Otherwise the output type selects the periodic
            // checks, the event checks, or both.
            if (!configs.Contains(StandardConfigurationEnum.STD_EXPORT_DATA_OUTPUT_RECORDS_TYPE))
            {
                return StandardConfigurationEnum.STD_EXPORT_DATA_OUTPUT_RECORDS_TYPE.ToString();
            }
            ExportDataRecordsType exportDataTaskOutputType = (ExportDataRecordsType)configs.GetConfigurationValue<byte>(StandardConfigurationEnum.STD_EXPORT_DATA_OUTPUT_RECORDS_TYPE);

            switch (exportDataTaskOutputType)
            {
                case ExportDataRecordsType.PeriodicOnly:
                    return ValidatePeriodicOnlyParameters(configs);
                case ExportDataRecordsType.EventsOnly:
                    return ValidateEventsOnlyParameters(configs);
                // For the combined type, the periodic checks run first. Their error is returned
                // without checking the event keys.
                case ExportDataRecordsType.PeriodicAndEvents:
                    string validationError = null;
                    validationError = ValidatePeriodicOnlyParameters(configs);

                    if (!string.IsNullOrEmpty(validationError))
                    {
                        return validationError;
                    }
                    else
                    {
                        return ValidateEventsOnlyParameters(configs);
                    }
                // None and unknown values return a message text instead of a key name.
                case ExportDataRecordsType.None:
                default:
                    return "Output record type not supported";
            }
        }

        /// <summary>
        /// Validate the periodic parameters
        /// </summary>
        /// <param name="configs"></param>
        /// <returns></returns>
        protected virtual string ValidatePeriodicOnlyParameters(ConfigurationParameterAndValueContainer configs)
        {
            //Export Data File Format
            if (!configs.Contains(StandardConfigurationEnum.ExportDataFileFormat))
            {
                // Six keys are checked in order, and the first missing one is named. Being
                // virtual, derived tasks may replace these checks.
                return StandardConfigurationEnum.ExportDataFileFormat.ToString();
            }
            //Output Selected Data Resolution
            if (!configs.Contains(StandardConfigurationEnum.OutputSelectedDataResolution))
            {
                return StandardConfigurationEnum.OutputSelectedDataResolution.ToString();
            }
            //Export Data Task Custom Export Have File Name
            if (!configs.Contains(StandardConfigurationEnum.ExportDataTaskCustomExportHaveFileName))
            {
                return StandardConfigurationEnum.ExportDataTaskCustomExportHaveFileName.ToString();
            }
            //Export Data Task Custom Export - File Name
            if (!configs.Contains(StandardConfigurationEnum.ExportDataTaskCustomExportFileName))
            {
                return StandardConfigurationEnum.ExportDataTaskCustomExportFileName.ToString();
            }
            //Export Data Task Custom Export - Data Division
            if (!configs.Contains(StandardConfigurationEnum.ExportDataTaskCustomExportDataDivision))
            {
                return StandardConfigurationEnum.ExportDataTaskCustomExportDataDivision.ToString();
            }
            //Export Data Task Custom Export - Data Division Custom Param
            if (!configs.Contains(StandardConfigurationEnum.ExportDataTaskCustomExportDataDivisionCustomParam))
            {
                return StandardConfigurationEnum.ExportDataTaskCustomExportDataDivisionCustomParam.ToString();
            }
            return null;
        }

        /// <summary>
        /// Validate the events only parameters
        /// </summary>
        /// <param name="configs"></param>
        /// <returns></returns>
        protected virtual string ValidateEventsOnlyParameters(ConfigurationParameterAndValueContainer configs)
        {
            //Task Events Included Filters
            if (!configs.Contains(StandardConfigurationEnum.XMLTaskEventToRecordsParameters))
            {
                // Event output needs the event-to-records XML and four event file-naming and
                // division keys. The first missing one is named.
                return StandardConfigurationEnum.XMLTaskEventToRecordsParameters.ToString();
            }
            //Export Data Task Events Custom Export Have File Name
            if (!configs.Contains(StandardConfigurationEnum.ExportDataTaskEventsCustomExportHaveFileName))
            {
                return StandardConfigurationEnum.ExportDataTaskEventsCustomExportHaveFileName.ToString();
            }
            //Export Data Task Events Custom Export - File Name
            if (!configs.Contains(StandardConfigurationEnum.ExportDataTaskEventsCustomExportFileName))
            {
                return StandardConfigurationEnum.ExportDataTaskEventsCustomExportFileName.ToString();
            }
            //Export Data Task Events Custom Export - Data Division
            if (!configs.Contains(StandardConfigurationEnum.ExportDataTaskEventsCustomExportDataDivision))
            {
                return StandardConfigurationEnum.ExportDataTaskEventsCustomExportDataDivision.ToString();
            }
            //Export Data Task Events Custom Export - Data Division Custom Param
            if (!configs.Contains(StandardConfigurationEnum.ExportDataTaskEventsCustomExportDataDivisionCustomParam))
            {
                return StandardConfigurationEnum.ExportDataTaskEventsCustomExportDataDivisionCustomParam.ToString();
            }
            return null;
        }
        /// <summary>
        /// Vlaidate the event base specific parameters
        /// </summary>
        /// <param name="configs"></param>
        /// <returns></returns>
        protected virtual string ValidateEventBaseParameters(ConfigurationParameterAndValueContainer configs)
        {
            //Task Trigger
            if (!configs.Contains(StandardConfigurationEnum.TaskTriggerXML))
            {
                // Unlike ValidateEventsOnlyParameters, this requires TaskTriggerXML in place of
                // XMLTaskEventToRecordsParameters. The other four keys are the same.
                return StandardConfigurationEnum.TaskTriggerXML.ToString();
            }
            //Export Data Task Events Custom Export Have File Name
            if (!configs.Contains(StandardConfigurationEnum.ExportDataTaskEventsCustomExportHaveFileName))
            {
                return StandardConfigurationEnum.ExportDataTaskEventsCustomExportHaveFileName.ToString();
            }
            //Export Data Task Events Custom Export - File Name
            if (!configs.Contains(StandardConfigurationEnum.ExportDataTaskEventsCustomExportFileName))
            {
                return StandardConfigurationEnum.ExportDataTaskEventsCustomExportFileName.ToString();
            }
            //Export Data Task Events Custom Export - Data Division
            if (!configs.Contains(StandardConfigurationEnum.ExportDataTaskEventsCustomExportDataDivision))
            {
                return StandardConfigurationEnum.ExportDataTaskEventsCustomExportDataDivision.ToString();
            }
            //Export Data Task Events Custom Export - Data Division Custom Param
            if (!configs.Contains(StandardConfigurationEnum.ExportDataTaskEventsCustomExportDataDivisionCustomParam))
            {
                return StandardConfigurationEnum.ExportDataTaskEventsCustomExportDataDivisionCustomParam.ToString();
            }

            return null;
        }

        private long GetRequestedNumOfPointsFromParameter(long startTime, long endTime, MeasurementParameterBase parameter)
        {
            int numOfPointsToRequest;
            // Outside ISN, the point spacing in nanoseconds is the sync interval in seconds × 1e9,
            // and the tick range is treated as a nanosecond count. For example, a 10-minute sync
            // over one day (8.64e13) gives 144 points.
            if (parameter.SyncInterval.SyncIntervalEnum != IntervalSynchronized.ISN)
            {
                double numOfNanoSecondsBetweenDifferentValues = parameter.SyncInterval.TimeIntervalInSec * 1000000000; // 1,000,000,000 to convert from sec to NanoSeconds
                numOfPointsToRequest = (int)((endTime - startTime) / numOfNanoSecondsBetweenDifferentValues);
            }
            else
            {
                double numOfNanoSecondsBetweenDifferentValues;

                // With ISN, the spacing comes from the calculation base. Any base without a case
                // throws NotSupportedException.
                switch (parameter.CalcultionBase)
                {
                    case CalculationBase.B2HOUR:
                        {
                            // 7.2e12 ns is 7,200 seconds. Likewise B10SEC works out to 1e10 ns (10
                            // s), B3SEC to 3e9 ns (3 s) and B200MS to 2e8 ns (0.2 s).
                            numOfNanoSecondsBetweenDifferentValues = 7.2e+12; // sec to NanoSeconds
                            break;
                        }
                    case CalculationBase.B10MIN:
                        {
                            numOfNanoSecondsBetweenDifferentValues = 6e+11; // sec to NanoSeconds
                            break;
                        }
                    case CalculationBase.B10SEC:
                        {
                            numOfNanoSecondsBetweenDifferentValues = 6e+11 / 60; // sec to NanoSeconds
                            break;
                        }
                    case CalculationBase.B3SEC:
                        {
                            numOfNanoSecondsBetweenDifferentValues = 6e+11 / 200; // sec to NanoSeconds
                            break;
                        }
                    case CalculationBase.B200MS:
                        {
                            numOfNanoSecondsBetweenDifferentValues = 6e+11 / 3000; // sec to NanoSeconds
                            break;
                        }
                    case CalculationBase.BCYC:
                        {
                            // Cycle-based bases divide by a fixed 50 rather than the server
                            // frequency, using integer division. BCYC gives exactly 20,000,000 ns,
                            // while B1024SPC truncates 1,000,000,000 / 51,200 to 19,531 ns.
                            numOfNanoSecondsBetweenDifferentValues = 1000000000 / 50; // sec to NanoSeconds
                            break;
                        }
                    case CalculationBase.BHCYC:
                        {
                            numOfNanoSecondsBetweenDifferentValues = 1000000000 / (50 * 2); // sec to NanoSeconds
                            break;
                        }
                    case CalculationBase.B16SPC:
                        {
                            numOfNanoSecondsBetweenDifferentValues = 1000000000 / (50 * 16); // sec to NanoSeconds
                            break;
                        }
                    case CalculationBase.B32SPC:
                        {
                            numOfNanoSecondsBetweenDifferentValues = 1000000000 / (50 * 32); // sec to NanoSeconds
                            break;
                        }
                    case CalculationBase.B64SPC:
                        {
                            numOfNanoSecondsBetweenDifferentValues = 1000000000 / (50 * 64); // sec to NanoSeconds
                            break;
                        }
                    case CalculationBase.B128SPC:
                        {
                            numOfNanoSecondsBetweenDifferentValues = 1000000000 / (50 * 128); // sec to NanoSeconds
                            break;
                        }
                    case CalculationBase.B256SPC:
                        {
                            numOfNanoSecondsBetweenDifferentValues = 1000000000 / (50 * 256); // sec to NanoSeconds
                            break;
                        }
                    case CalculationBase.B512SPC:
                        {
                            numOfNanoSecondsBetweenDifferentValues = 1000000000 / (50 * 512); // sec to NanoSeconds
                            break;
                        }
                    case CalculationBase.B1024SPC:
                        {
                            numOfNanoSecondsBetweenDifferentValues = 1000000000 / (50 * 1024); // sec to NanoSeconds
                            break;
                        }
                    default:
                        {
                            throw new NotSupportedException("Calculation base not supported");
                        }
                }
                // The cast to int drops partial points. For example, a range of 2.5 spacings
                // counts as 2.
                numOfPointsToRequest = (int)((endTime - startTime) / numOfNanoSecondsBetweenDifferentValues);
            }
            return numOfPointsToRequest;
        }

        /// <summary>
        /// Initialize the allowed parameters and adding regex for each one
        /// </summary>
        private void InitializeVarsToTaskParams()
        {
            // Tokens are keyed by their exact text. Add throws on a duplicate key, so each token
            // can be registered only once.
            _varToTaskParams = new Dictionary<string, VarsToTaskParameters>();
            _varToTaskParams.Add(@"$Task_Components_Names", VarsToTaskParameters.ComponentsNames);
            _varToTaskParams.Add(@"$Task_Group", VarsToTaskParameters.TaskGroup);
            _varToTaskParams.Add(@"$Task_Type", VarsToTaskParameters.TaskType);
            _varToTaskParams.Add(@"$Task_Version", VarsToTaskParameters.TaskVersion);
            _varToTaskParams.Add(@"$Task_Name", VarsToTaskParameters.TaskName);
            _varToTaskParams.Add(@"$Task_Trigger_Type", VarsToTaskParameters.TaskTriggerType);
            _varToTaskParams.Add(@"$Task_Result", VarsToTaskParameters.TaskResult);
        }

        /// <summary>
        /// Calculate the number of sample per second
        /// </summary>
        /// <param name="sync"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="id"></param>
        protected double? CalculateNumberOfSamplesPerSecond(SyncInterval sync, long startTime, long endTime, Guid id)
        {
            // Returns rates in samples per second. Fixed syncs are the reciprocal of their span,
            // for example IS10MIN gives 1/600. Values without a case, such as IS5SEC or ISN,
            // return null, as IS1YEAR does.
            switch (sync.SyncIntervalEnum)
            {
                case IntervalSynchronized.IS1MONTH:
                    return 1.0 / 2629746;
                case IntervalSynchronized.IS1WEEK:
                    return 1.0 / 604800;
                case IntervalSynchronized.IS1DAY:
                    return 1.0 / 86400;
                case IntervalSynchronized.IS2HOUR:
                    return 1.0 / 7200;
                case IntervalSynchronized.IS1HOUR:
                    return 1.0 / 3600;
                case IntervalSynchronized.IS30MIN:
                    return 1.0 / 1800;
                case IntervalSynchronized.IS15MIN:
                    return 1.0 / 900;
                case IntervalSynchronized.IS10MIN:
                    return 1.0 / 600;
                case IntervalSynchronized.IS5MIN:
                    return 1.0 / 300;
                case IntervalSynchronized.IS3MIN:
                    return 1.0 / 180;
                case IntervalSynchronized.IS1MIN:
                    return 1.0 / 60;
                case IntervalSynchronized.IS30SEC:
                    return 1.0 / 30;
                case IntervalSynchronized.IS10SEC:
                    return 1.0 / 10;
                case IntervalSynchronized.IS3SEC:
                    return 1.0 / 3;
                case IntervalSynchronized.IS1SEC:
                    return 1;
                case IntervalSynchronized.IS200MS:
                    return 5;
                case IntervalSynchronized.ISX:
                    // The int cast truncates the rate. An interval longer than one second gives 0,
                    // and an interval of 0.3 seconds gives 3.
                    return (int)(1.0 / sync.TimeIntervalInSec);
                // Cycle-based rates ask the server for the frequency, which falls back to 50.
                // ISCYC returns twice the frequency and ISHC the frequency itself, so 100 and 50
                // at 50 Hz.
                case IntervalSynchronized.ISCYC:
                    double freq;
                    TryGetFrequencyValueFromServer(startTime, endTime, id, out freq);
                    return freq * 2;
                case IntervalSynchronized.ISHC:
                    double freqAsNyquistPoint;
                    TryGetFrequencyValueFromServer(startTime, endTime, id, out freqAsNyquistPoint);
                    return freqAsNyquistPoint;
                case IntervalSynchronized.IS1YEAR:
                default:
                    return null;
            }
        }

        /// <summary>
        /// Calcutate number of samples we attemp to gets based on the calculation base
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="id"></param>
        /// <param name="calcBase"></param>
        protected double CalculateNumberOfSamplesInSecondFromCalcBase(long startTime, long endTime, Guid id, CalculationBase calcBase)
        {
            double freq;
            // The frequency is fetched before the switch, so every call makes a server request,
            // even for fixed bases. Bases without a case return 0.
            TryGetFrequencyValueFromServer(startTime, endTime, id, out freq);
            switch (calcBase)
            {
                case CalculationBase.B2HOUR:
                    return 1.0 / 7200;
                case CalculationBase.B10MIN:
                    return 1.0 / 600;
                case CalculationBase.B10SEC:
                    return 1.0 / 10;
                case CalculationBase.B3SEC:
                    return 1.0 / 3;
                case CalculationBase.B200MS:
                    return 5;
                case CalculationBase.BCYC:
                    // Cycle-based bases scale with frequency. For example, at 60 Hz BHCYC gives
                    // 120 and B256SPC gives 15,360 samples per second.
                    return freq;
                case CalculationBase.BHCYC:
                    return freq * 2;
                case CalculationBase.B16SPC:
                    return 16 * freq;
                case CalculationBase.B32SPC:
                    return 32 * freq;
                case CalculationBase.B64SPC:
                    return 64 * freq;
                case CalculationBase.B128SPC:
                    return 128 * freq;
                case CalculationBase.B256SPC:
                    return 256 * freq;
                case CalculationBase.B512SPC:
                    return 512 * freq;
                case CalculationBase.B1024SPC:
                    return 1024 * freq;
            }
            return 0;
        }

        private void AddChannelsConfigurations(ref List<ConfigurationParameterBase> confParams, List<uint> channelsToUse)
        {
            // Each channel gets five channel-scoped configuration entries. The three standard
            // entries after the loop are added once, even when the channel list is empty.
            for (int i = 0; i < channelsToUse.Count; i++)
            {
                ChannelConfiguration confChannelVoltageAdjustment = new ChannelConfiguration(StandardConfigurationEnum.VoltageAdjustment, FENROBEXType.UINT1, channelsToUse[i]);
                confParams.Add(confChannelVoltageAdjustment);

                ChannelConfiguration confChannelSetValue = new ChannelConfiguration(StandardConfigurationEnum.ChannelSetValue, FENROBEXType.UINT1, channelsToUse[i]);
                confParams.Add(confChannelSetValue);

                ChannelConfiguration confSecRating = new ChannelConfiguration(StandardConfigurationEnum.SecRating, FENROBEXType.REAL4, channelsToUse[i]);
                confParams.Add(confSecRating);

                ChannelConfiguration confThirdParameters = new ChannelConfiguration(StandardConfigurationEnum.TripLevelLimit, FENROBEXType.REAL8, channelsToUse[i]);
                confParams.Add(confThirdParameters);

                ChannelConfiguration confSensorRatio = new ChannelConfiguration(StandardConfigurationEnum.SensorRatio, FENROBEXType.UINT4, channelsToUse[i]);
                confParams.Add(confSensorRatio);
            }
            // Whatever the variable's name, this entry requests STD_NOMINAL_FREQUENCY.
            // SetServerRequestConfigurations appends one more such entry after this method.
            StandardConfiguration confTimeZoneID = new StandardConfiguration(StandardConfigurationEnum.STD_NOMINAL_FREQUENCY, FENROBEXType.REAL4);
            confParams.Add(confTimeZoneID);

            StandardConfiguration confRtuName = new StandardConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING);
            confParams.Add(confRtuName);

            StandardConfiguration confHardwareName = new StandardConfiguration(StandardConfigurationEnum.HardwareComponentName, FENROBEXType.STRING);
            confParams.Add(confHardwareName);
        }

        private void AddAnalogChannelsConfigurations(ref List<ConfigurationParameterBase> confParams, List<uint> channelsToUse)
        {
            // Each PMU channel asks only for its name. An empty list adds nothing.
            for (int i = 0; i < channelsToUse.Count; i++)
            {
                ChannelConfiguration confChannelName = new ChannelConfiguration(StandardConfigurationEnum.ChannelName, FENROBEXType.STRING, channelsToUse[i]);
                confParams.Add(confChannelName);
            }
        }

        private List<MeasurementParameterBase> CreateParamsListWithSync(List<NetworkFeederMeasurementParameter> networkFeedersParams, List<ChannelMeasurementParameter> channelParameters,
                                                                        List<CustomMeasurementParameter> customParameters, SyncInterval sync)
        {
            // Each parameter is cloned, so the caller's objects keep their own sync, and every
            // clone shares the one sync instance passed in. All three lists are enumerated without
            // null checks, and the output order is network-feeder, then channel, then custom.
            List<MeasurementParameterBase> allParamsWithSync = new List<MeasurementParameterBase>();
            foreach (NetworkFeederMeasurementParameter netParam in networkFeedersParams)
            {
                MeasurementParameterBase param = netParam.Clone() as MeasurementParameterBase;
                param.SyncInterval = sync;
                allParamsWithSync.Add(param);
            }
            foreach (ChannelMeasurementParameter channelParam in channelParameters)
            {
                MeasurementParameterBase param = channelParam.Clone() as MeasurementParameterBase;
                param.SyncInterval = sync;
                allParamsWithSync.Add(param);
            }
            foreach (CustomMeasurementParameter customParam in customParameters)
            {
                MeasurementParameterBase param = customParam.Clone() as MeasurementParameterBase;
                param.SyncInterval = sync;
                allParamsWithSync.Add(param);
            }
            return allParamsWithSync;
        }

        /// <summary>
        /// Set the network number and the feeder num given from UI to the parameters
        /// </summary>
        /// <param name="componentElectricalMap"> electrical mapping </param>
        /// <param name="feederNum"> current feeder numebr </param>
        /// <param name="parameters"> The parameters collection to set </param>
        protected void SetNetworkAccordingToFeederToParameters(SystemElectricalMappingByTime componentElectricalMap, uint feederNum, HashSet<MeasurementParameterBase> parameters)
        {
            // The network defaults to 1 when the feeder is not found. If the feeder number appears
            // under several networks, the last one enumerated wins.
            uint networkNum = 1;
            foreach (uint netNum in componentElectricalMap.NetworkMapping.Keys)
            {
                foreach (uint feedNum in componentElectricalMap.NetworkMapping[netNum].FeederCollection.Keys)
                {
                    if (feedNum == feederNum)
                    {
                        networkNum = netNum;
                    }
                }
            }
            // Only network-feeder parameters outside the NET group are changed, in place. Other
            // parameters in the set are left as they are.
            foreach (MeasurementParameterBase m in parameters)
            {
                NetworkFeederMeasurementParameter netParameterMeasurement = m as NetworkFeederMeasurementParameter;
                if (netParameterMeasurement != null && netParameterMeasurement.Group != Group.NET)
                {
                    netParameterMeasurement.NetworkNumber = networkNum;
                    netParameterMeasurement.FeederNumber = feederNum;
                }
            }
        }

        /// <summary>
        /// Get the relevant content out from the events log container
        /// </summary>
        /// <param name="eventsLogContainer"> collection of all the configurations </param>
        /// <param name="listOfEvents"> list of all System and Custom events </param>
        /// <param name="customEvents"> list of Custom events </param>
        /// <param name="preMargin"> pre-event margin </param>
        /// <param name="postMargin"> post-event marign </param>
        /// <returns> True - if the extraction had no problem, false otherwise </returns>
        protected bool GetEventsLogFromContainer(ConfigurationParameterAndValueContainer eventsLogContainer,
           out List<EventClass> listOfEvents,
           out List<Tuple<EventClass, uint>> customEvents,
           out long preMargin,
           out long postMargin)
        {
            // Outputs are set first, so every false return still leaves defined values.
            preMargin = 0;
            postMargin = 0;
            listOfEvents = new List<EventClass>();
            customEvents = new List<Tuple<EventClass, uint>>();
            string xmlString;
            if (!eventsLogContainer.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_SELECTED_EVENTS, out xmlString))
            {
                return false;
            }
            // The events XML is parsed into both lists before the margins are read. A false return
            // for a missing margin can therefore still carry filled event lists.
            EventXMLUtility.ReadEventsAndCustomEVents(xmlString, out listOfEvents, out customEvents);
            if (!eventsLogContainer.TryGetConfigurationValue(StandardConfigurationEnum.XMLTaskEventLogPreEventMargin, out preMargin))
            {
                return false;
            }
            if (!eventsLogContainer.TryGetConfigurationValue(StandardConfigurationEnum.XMLTaskEventLogPostEventMargin, out postMargin))
            {
                return false;
            }
            // Returns true only when the events XML and both margins are all present.
            return true;
        }

        /// <summary>
        /// Get Outputs from each comp, if this comp id is not there - create one
        /// </summary>
        /// <param name="compToOutpus"></param>
        /// <param name="compPoint"></param>
        /// <param name="compName"></param>
        /// <returns></returns>
        protected static List<string> GetOutputs(Dictionary<Guid, Tuple<string, List<string>>> compToOutpus, ComponentMeasurementPoint compPoint, string compName)
        {
            List<string> outputs;
            Tuple<string, List<string>> tupleOutputAndName;
            // Get-or-create. The returned list is the same instance held in the dictionary, so
            // callers add outputs to it directly. compName is stored only when the entry is
            // created, and later calls with another name do not change it.
            if (!compToOutpus.TryGetValue(compPoint.SelectedCompID, out tupleOutputAndName))
            {
                outputs = new List<string>();
                tupleOutputAndName = new Tuple<string, List<string>>(compName, outputs);
                compToOutpus.Add(compPoint.SelectedCompID, tupleOutputAndName);
            }
            else
            {
                outputs = tupleOutputAndName.Item2;
            }
            return outputs;
        }

        #endregion
    }
}
