/*
 * Keeps the server's task definitions in three in-memory caches keyed by task ID (scheduled,
 * event-based and immediate), stores them through the server data layer, and hands each run to an
 * add-on task module. Scheduled and immediate tasks become Quartz jobs whose key and TaskID data
 * are the task ID string, and ExecuteSchedueldTask runs the cached task for such an ID.
 * Event-based tasks either start once when the service is running or pull pushed events through a
 * filtered session and fire on matching events. Most runs pass through ExecuteTaskOrWait, which
 * queues runs per task so one task's runs do not overlap. Module state changes come back through
 * task_TaskStateChanged, which stores results, sends notifications and starts the next queued run,
 * while a timer chain shifts daylight-saving-sensitive triggers at each DST boundary.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using MathNet.Numerics;
using FENROBEX.AddOn.HostView.Tasks;
using FENROBEX.AddOn.HostView.Tasks.Events;
using FENROBEX.CommonTask;
using FENROBEX.Compression;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.File;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.Data.Triggers;
using FENROBEX.Data.Triggers.Event;
using FENROBEX.Data.Triggers.Schedule;
using FENROBEX.FTP;
using FENROBEX.PQZIP;
using FENROBEX.PQZxml;
using FENROBEX.Security;
using FENROBEX.Server.Common.Events;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.Common.Scheduler;
using FENROBEX.Server.Common.Tasks;
using FENROBEX.Server.Common.Tasks.Utility;
using FENROBEX.Server.Components;
using FENROBEX.Server.DataBase;
using FENROBEX.Server.DataBase.ServerDAL;
using FENROBEX.Server.Managers.AddOn;
using FENROBEX.Server.Managers.AddOn.AddOnWrappers;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.Notifications;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Server.Managers.Tag;
using FENROBEX.Server.Managers.Tasks;
using FENROBEX.Service;
using TelroLor;
using Quartz;
using Quartz.Impl;
using Quartz.Impl.AdoJobStore;
using Quartz.Impl.Matchers;
using Quartz.Impl.Triggers;
using Quartz.Spi;
using S = FENROBEX.Data.Tasks.Enums;
using System.Globalization;

namespace FENROBEX.Server.Managers.Tasks
{
    using SolsaVel = FENROBEX.Server.Components.SolsaVel;
    public partial class FENROBEXTaskManager : FENROBEXService
    {


        /// <summary>
        /// Private, so Instance is the only way to obtain the manager. Every cache, lock and queue
        /// is created empty here; OnStart fills the task caches from the database, and nothing is
        /// scheduled until OnStart or AddTask creates the Quartz scheduler.
        /// </summary>
        private FENROBEXTaskManager()
            : base(FENROBEXServiceType.TaskManager.ToString())
        {
            this._executingTasks = new Dictionary<Guid, FENROBEX.AddOn.HostView.Tasks.ITask>();

            this._scheduledTasks = new Dictionary<Guid, FENROBEXTask>();
            this._eventBaseTasks = new Dictionary<Guid, FENROBEXTask>();
            this._immediateTasks = new Dictionary<Guid, FENROBEXTask>();

            // Push-event sessions are keyed by the unsigned session ID that the push event manager
            // hands out, not by task ID, and get their own reader/writer lock because reader loops
            // on other threads consult this map.
            this._sessionEventTasks = new Dictionary<uint, FENROBEXTask>();
            this._sessionEventTasksLock = new ReaderWriterLockSlim();

            // Component-bound event tasks are indexed by component so that HandleEvents can find
            // the tasks for an event source in one lookup; tag-bound tasks go to the plain list
            // below instead.
            this._eventBaseOnComponents = new Dictionary<Guid, HashSet<Guid>>();
            this._eventBaseOnComponentsLock = new ReaderWriterLockSlim();
            this._eventTasksBaseOnTags = new List<Guid>();

            // The waiting queues and the set of already-handled events start empty and, for the
            // event set, only grow while the process runs.
            this._tasksWaitingToRun = new Dictionary<Guid, List<string>>();
            this._ranOnEvents = new HashSet<EventSourceAndIndex>();
            this._ranOnEventsLock = new object();

        }

        #region public methods

        /// <summary>
        /// The one shared manager that every server component uses; it is created on first access,
        /// not at type load.
        /// </summary>
        public static FENROBEXTaskManager Instance
        {
            get
            {
                // Double-checked locking; _Instance is volatile so a second thread never sees a
                // half-built manager.
                if (_Instance == null)
                {
                    lock (_Lock)
                    {
                        if (_Instance == null)
                            _Instance = new FENROBEXTaskManager();
                    }
                }

                return _Instance;
            }
        }

        /// <summary>
        /// Does nothing; loading tasks, starting Quartz and arming the daylight-saving timer all
        /// happen in OnStart.
        /// </summary>
        public override void Init()
        {

        }

        /// <summary>
        /// Stores the owning manager. RunEventBaseTask waits for this manager's Status to reach
        /// Started before running start-with-service modules, and skips running them while no
        /// manager has been given.
        /// </summary>
        public void InitiateWithFENROBEXManager(FENROBEXManager manager)
        {
            _manager = manager;
        }
        /// <summary>
        /// Returns false, so this service declares that it cannot run without a license.
        /// </summary>
        public override bool IsManagerCanRunWithoutLicense => false;

        /// <summary>
        /// Tasks are loaded before Quartz starts so that InitiateSchedualeTriggers can attach the
        /// stored triggers to the cached tasks. A failure to load tasks is only logged, but Quartz,
        /// trigger or DST failures are rethrown and abort the start.
        /// </summary>
        protected override void OnStart()
        {

            // Without a data layer the manager starts with empty caches, no Quartz scheduler and
            // no daylight-saving timer. AddTask later creates the scheduler on demand, but no
            // stored tasks are loaded.
            if (SolsaVelsManager.Instance.ServerDAL == null)
                return;

            List<FENROBEXTask> tasks;


            try
            {
                // Every stored task is read up front. A failure anywhere in this block is only
                // logged, and it leaves cached whatever tasks were added before the failing one.
                tasks = SolsaVelsManager.Instance.ServerDAL.GetAllTasks(true).ToList();

                foreach (var task in tasks)
                {
                    switch (task.TriggerType)
                    {
                        case TaskTriggerType.Event:
                            // The ContainsKey guard lets event tasks already cached be skipped.
                            // The schedule and immediate branches below use Add directly, so a
                            // duplicate ID there throws and the catch ends the loading loop.
                            if (!_eventBaseTasks.ContainsKey(task.ID))
                            {
                                _eventBaseTasks.Add(task.ID, task);
                            }
                            // Cancelled event tasks stay cached for their history but are not
                            // started. RunEventBaseTask polls every 5 seconds until add-on tasks
                            // are loaded, so start-up can wait here while the add-ons load.
                            if (task.LastStatus != S.TaskStatus.CANC && !IsTaskStoped(task))
                                RunEventBaseTask(task as FENROBEXEventBaseTask);
                            break;
                        case TaskTriggerType.Schedule:
                            // Scheduled tasks are only cached at this point;
                            // InitiateSchedualeTriggers attaches their Quartz triggers once the
                            // scheduler is running.
                            _scheduledTasks.Add(task.ID, task);
                            break;
                        case TaskTriggerType.Immediate:
                            // Immediate tasks are cached but not scheduled again here; any Quartz
                            // job for them stays in the scheduler's persistent job store.
                            _immediateTasks.Add(task.ID, task);
                            break;
                        default:
                            // Manual and unknown trigger types are skipped, so such tasks are not
                            // cached and cannot be found by ID.
                            continue;
                    }
                }
            }
            catch (Exception ex)
            {
                WriteMessageLog("Fail to load tasks. ex: " + ex.Message, EventLogEntryType.Error);

            }

            try
            {
                // The scheduler is built from the ADO job store configuration, so triggers saved
                // before a restart are available to InitiateSchedualeTriggers in the next step.
                InitiateQuartz();
            }
            catch (Exception ex)
            {
                WriteMessageLog("Fail to load quartz. ex: " + ex.Message, EventLogEntryType.Error);
                throw ex;
            }

            try
            {
                InitiateSchedualeTriggers();
            }
            catch (Exception ex)
            {
                WriteMessageLog("Fail to load schaedular. ex: " + ex.Message, EventLogEntryType.Error);
                throw ex;
            }

            try
            {
                // Runs last because it shifts only the triggers that InitiateSchedualeTriggers has
                // just flagged as daylight-saving sensitive; run earlier, it would find no flagged
                // tasks.
                InitiateDaylightSavingOperation();

            }
            catch (Exception ex)
            {
                WriteMessageLog("Fail to load day light saving. ex: " + ex.Message, EventLogEntryType.Error);
                throw ex;
            }
        }

        #region Add/Update/Delete tasks
        /// <summary>
        /// Add new task
        /// </summary>
        /// <param name="parameters">ConfigurationParameterAndValueContainer must contain: 
        ///     TaskID (as string) for update should attache, 
        ///     Name (as string), 
        ///     TaskCode (as string), 
        ///     TaskType (as string), 
        ///     TaskConfiguration (as string),
        ///     TriggerType (as byte),
        ///     TriggerConfiguration (as string),
        ///     Version (as string),
        ///     TaskComponentsAndTags (as string),
        ///     TaskRequiredNotifications (as string),
        ///     DoNotInsertToHistory (as bool),
        ///     DoNotRunNow (as bool)
        /// </param>
        /// <param name="userName">The user who starts the task.</param>
        /// <returns></returns>
        public Tuple<Guid, PQZStatus> AddTask(ConfigurationParameterAndValueContainer parameters, String userName)
        {
            #region Get task data

            // The scheduler is missing when OnStart returned early or after StopSchduler; it is
            // created here so that the new immediate or schedule task can be given a Quartz job.
            if (this._schedduler == null)
            {
                InitiateQuartz();
            }

            // The add is refused while add-on modules are still loading, because both the
            // configuration validation and the later execution need the module factory for the
            // task code.
            if (!FENROBEXAddOnManager.Instance.IsTasksLoaded)
            {
                throw new ErrorException(PQZStatus.K_COULD_NOT_COMPLETE_TASK_DUE_TO_MISSING_ADD_ON);
            }

            var result = PQZStatus.OK;
            // A fresh ID is generated for every add; a TaskID in the parameters is not read by
            // this method.
            var id = Guid.NewGuid();
            var name = parameters.GetConfigurationValue<String>(StandardConfigurationEnum.STD_TASK_NAME);
            var taskCode = parameters.GetConfigurationValue<String>(StandardConfigurationEnum.STD_TASK_CODE);
            var version = parameters.GetConfigurationValue<String>(StandardConfigurationEnum.STD_TASK_VERSION);
            var taskType = parameters.GetConfigurationValue<String>(StandardConfigurationEnum.STD_TASK_TYPE);
            var taskConfig = parameters.GetConfigurationValue<String>(StandardConfigurationEnum.STD_TASK_CONFIGURATIONS);
            // The trigger type arrives as a byte and is cast directly; a value outside
            // TaskTriggerType reaches the default case below and throws NotSupportedException.
            var triggerType = (TaskTriggerType)parameters.GetConfigurationValue<Byte>(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE);
            var triggerConfig = parameters.GetConfigurationValue<String>(StandardConfigurationEnum.STD_TASK_TRIGGER_CONFIGURATIONS);
            var tasksToWaitXml = parameters.GetConfigurationValue<String>(StandardConfigurationEnum.TasksToWaitForCompletionByTaskID);
            var tasksToWaitState = parameters.GetConfigurationValue<String>(StandardConfigurationEnum.TaskStateToWaitForByTaskID);
            var tasksToActAction = parameters.GetConfigurationValue<String>(StandardConfigurationEnum.TaskActionToDoByTaskID);
            var tasksFirstState = parameters.GetConfigurationValue<String>(StandardConfigurationEnum.TaskStateForFirstRun);

            var taskComponentsAndTagsXml = parameters.GetConfigurationValue<String>(StandardConfigurationEnum.STD_TASK_COMPONENTS_AND_TAGS);
            var taskNofificationsXml = parameters.GetConfigurationValue<String>(StandardConfigurationEnum.STD_TASK_RQUIRED_NOTIFICATIONS);
            var doNotInsertToHistory = parameters.GetConfigurationValue<Boolean>(StandardConfigurationEnum.TaskDoNotInsertToHistory);
            var doNotRunNow = parameters.GetConfigurationValue<Boolean>(StandardConfigurationEnum.TaskDoNotRunNow);

            // Both XML blocks are parsed before the try blocks below, so malformed XML here throws
            // out of AddTask instead of becoming a K_XML_INVALID result.
            TaskSelectedComponentsAndTags taskComponentsAndTags = TaskXMLUtility.ReadTaskComponentsAndTags(taskComponentsAndTagsXml);
            TaskRequiredNotifications taskNofifications = TaskXMLUtility.ReadTaskRequiredNotifications(taskNofificationsXml);
            // new Version throws on a malformed string such as "1.2.x"; this also happens before
            // the task-added event is stored.
            var assemblyVersion = new Version(version);

            var longName = parameters.GetConfigurationValue<String>(StandardConfigurationEnum.TaskLongName);
            #endregion

            // The TASK_ADD event is stored before the task is built, so a later creation failure
            // leaves both TASK_ADD and TASK_ADDING_FAILED in the history.
            if (!doNotInsertToHistory)
            {
                SystemEvent evAddTask = new SystemEvent(
                                FENROBEXGlobalConfigurations.Instance.ServerGuid,
                                EventClass.TASK_ADD,
                                PQZDateTime.UtcNowTelroLor,
                                new List<String>() { name },
                                30,
                                longName,
                                userName);

                FENROBEXEventManager.Instance.RaiseAndStoreEvent(evAddTask);
            }

            switch (triggerType)
            {
                case TaskTriggerType.Immediate:
                    try
                    {
                        // Unlike the event and schedule branches, no module validation runs before
                        // the insert; a configuration the module rejects shows up only when
                        // ExecuteTask validates it at run time and sets EXCF.
                        FENROBEXImmediateTask task = new FENROBEXImmediateTask(
                            name, id, taskType, taskCode, assemblyVersion, taskConfig, triggerConfig, taskComponentsAndTags, taskNofifications, doNotInsertToHistory);

                        // The row is inserted before the task is cached and run. If
                        // RunImediateTask then throws, the row and cache entry remain while the
                        // returned status reports the add as failed.
                        SolsaVelsManager.Instance.ServerDAL.InsertTask(task);
                        _immediateTasks.Add(task.ID, task);

                        // With DoNotRunNow the task is only stored and cached; RunSingleTask can
                        // start it later through a new one-shot trigger.
                        if (!doNotRunNow)
                            RunImediateTask(task);
                    }
                    catch (Exception ex)
                    {
                        // The failure event carries a two-item string list, the task name and the
                        // exception message, under the event-details key.
                        ConfigurationParameterAndValueContainer evarg = new ConfigurationParameterAndValueContainer();
                        FENROBEXValue<ListValuesContainer<String>> exValue = new FENROBEXValue<ListValuesContainer<String>>(
                            new ListValuesContainer<String>() { name, ex.Message },
                            FENROBEXType.VSTRING);
                        evarg.Add(StandardConfigurationEnum.STD_EVENTS_DETAILS_PARAMETERS, exValue);

                        SystemEvent evTaskAddingFailed = new SystemEvent(
                            FENROBEXGlobalConfigurations.Instance.ServerGuid,
                            EventClass.TASK_ADDING_FAILED,
                            PQZDateTime.UtcNowTelroLor,
                            evarg,
                            (Byte)EventSeverity.Error,
                            string.Empty,
                            "",
                            "",
                            "", EventStatusEnum.NA);

                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(evTaskAddingFailed);
                        // XML parse failures are reported as K_XML_INVALID, and every other
                        // failure as a generic add failure.
                        if (ex.GetType().Name == "XmlException")
                            result = PQZStatus.K_XML_INVALID;
                        else
                            result = PQZStatus.K_FAILED_TO_ADD_TASK_IN_SERVER;
                    }
                    break;
                case TaskTriggerType.Event:
                    try
                    {
                        FENROBEXEventBaseTask task = new FENROBEXEventBaseTask(
                            name, id, taskType, taskCode, assemblyVersion,
                            taskConfig, triggerConfig, taskComponentsAndTags, taskNofifications, doNotInsertToHistory);

                        // The module factory builds a separate instance just to validate the
                        // configuration. A rejection is thrown into the catch below and, not being
                        // an XmlException, is reported as K_FAILED_TO_ADD_TASK_IN_SERVER.
                        if (!ValidateTaskConfiguration(task))
                        {
                            throw new ErrorException(PQZStatus.K_TASK_MODULE_REFUSES_TASK_CONFIGURATION, "faile to validate configuration");
                        }
                        SolsaVelsManager.Instance.ServerDAL.InsertTask(task);
                        _eventBaseTasks.Add(task.ID, task);

                        // Depending on the module's start-with-service flag, starting the task
                        // either launches it on the inner-task scheduler or opens a filtered
                        // push-event session with its own reader loop.
                        if (!doNotRunNow)
                            RunEventBaseTask(task);
                    }
                    catch (Exception ex)
                    {
                        ConfigurationParameterAndValueContainer evarg = new ConfigurationParameterAndValueContainer();
                        FENROBEXValue<ListValuesContainer<String>> exValue = new FENROBEXValue<ListValuesContainer<String>>(
                            new ListValuesContainer<String>() { name, ex.Message },
                            FENROBEXType.VSTRING);
                        evarg.Add(StandardConfigurationEnum.STD_EVENTS_DETAILS_PARAMETERS, exValue);

                        SystemEvent evTaskAddingFailed = new SystemEvent(
                            FENROBEXGlobalConfigurations.Instance.ServerGuid,
                            EventClass.TASK_ADDING_FAILED,
                            PQZDateTime.UtcNowTelroLor,
                            evarg,
                            (Byte)EventSeverity.Error,
                            string.Empty,
                            "",
                            "",
                            "",
                            EventStatusEnum.NA);

                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(evTaskAddingFailed);
                        // A failed event task returns Guid.Empty as its ID.
                        id = Guid.Empty;
                        if (ex.GetType().Name == "XmlException")
                            result = PQZStatus.K_XML_INVALID;
                        else
                            result = PQZStatus.K_FAILED_TO_ADD_TASK_IN_SERVER;
                    }
                    break;
                case TaskTriggerType.Schedule:
                    try
                    {
                        // Validation runs before the insert, so a schedule the module rejects is
                        // neither stored nor cached and no Quartz job is created.
                        FENROBEXScheduledTask task = new FENROBEXScheduledTask(
                            name, id, taskType, taskCode, assemblyVersion,
                            taskConfig, triggerConfig, taskComponentsAndTags, taskNofifications, true, doNotInsertToHistory);

                        if (!ValidateTaskConfiguration(task))
                        {
                            throw new ErrorException(PQZStatus.K_TASK_MODULE_REFUSES_TASK_CONFIGURATION, "fail to validate configuration");

                        }


                        SolsaVelsManager.Instance.ServerDAL.InsertTask(task);
                        _scheduledTasks.Add(task.ID, task);

                        // For a normal task this registers a Quartz job keyed by the task ID; for
                        // an inner task it calls ExecuteTask directly on this thread instead.
                        if (!doNotRunNow)
                            RunScheduleTask(task);
                    }
                    catch (Exception ex)
                    {
                        ConfigurationParameterAndValueContainer evarg = new ConfigurationParameterAndValueContainer();
                        FENROBEXValue<ListValuesContainer<String>> exValue = new FENROBEXValue<ListValuesContainer<String>>(
                            new ListValuesContainer<String>() { name, ex.Message },
                            FENROBEXType.VSTRING);
                        evarg.Add(StandardConfigurationEnum.STD_EVENTS_DETAILS_PARAMETERS, exValue);

                        SystemEvent evTaskAddingFailed = new SystemEvent(
                            FENROBEXGlobalConfigurations.Instance.ServerGuid,
                            EventClass.TASK_ADDING_FAILED,
                            PQZDateTime.UtcNowTelroLor,
                            evarg,
                            (Byte)EventSeverity.Error,
                            string.Empty,
                            "",
                            "",
                            "", EventStatusEnum.NA);

                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(evTaskAddingFailed);
                        // Unlike the event branch, a failed schedule add still returns the
                        // generated ID, so callers have to check the status rather than the ID.
                        if (ex.GetType().Name == "XmlException")
                            result = PQZStatus.K_XML_INVALID;
                        else
                            result = PQZStatus.K_FAILED_TO_ADD_TASK_IN_SERVER;
                    }
                    break;
                case TaskTriggerType.Manual:
                    // Manual triggers are rejected only after the TASK_ADD event has already been
                    // stored, unless history insertion was turned off.
                    throw new NotSupportedException();
                default:
                    throw new NotSupportedException($"Not supported trigger {triggerType.ToString()}");
            }
            // Item1 is the new task ID, or Guid.Empty for a failed event task; Item2 is OK or the
            // failure status chosen in the matching catch.
            return new Tuple<Guid, PQZStatus>(id, result);
        }

        /// <summary>
        /// Update a task - now we support only update id, name, component selection, notifications, and task configuration
        /// </summary>
        /// <param name="parameters">ConfigurationParameterAndValueContainer must contain: 
        ///     TaskID (as string), 
        ///     Name (as string), 
        ///     TaskCode (as string), 
        ///     TaskType (as string), 
        ///     TaskConfiguration (as string),
        ///     TriggerType (as byte),
        ///     TriggerConfiguration (as string),
        ///     Version (as string),
        ///     TaskComponentsAndTags (as string),
        ///     TaskRequiredNotifications (as string),
        /// </param>
        /// <returns></returns>
        public PQZStatus UpdateTask(ConfigurationParameterAndValueContainer parameters)
        {
            // Like AddTask, updates are refused while the add-on task modules are not loaded yet.
            if (!FENROBEXAddOnManager.Instance.IsTasksLoaded)
            {
                throw new ErrorException(PQZStatus.K_COULD_NOT_COMPLETE_TASK_DUE_TO_MISSING_ADD_ON);
            }

            var taskIDStr = parameters.GetConfigurationValue<String>(StandardConfigurationEnum.STD_TASK_ID);
            // new Guid throws FormatException on a malformed ID, before any event is raised or any
            // cache is read.
            var taskID = new Guid(taskIDStr);

            // Only tasks in the in-memory caches can be updated; a task row that exists only in
            // the database is reported as not found.
            if (!TryGetTask(taskID, out FENROBEXTask existingTaskContainer, out TaskTriggerType existedTriggerType))
            {
                var longName = "Failed to update task - task was not found";

                SystemEvent evCouldNotUpdateTask = new SystemEvent(
                   FENROBEXGlobalConfigurations.Instance.ServerGuid,
                   EventClass.TASK_NOT_UPDATED,
                   PQZDateTime.UtcNowTelroLor,
                   120,
                   longName,
                   "",
                   "",
                   "");

                FENROBEXEventManager.Instance.RaiseAndStoreEvent(evCouldNotUpdateTask);

                return PQZStatus.K_TASK_NOT_FOUND;
            }

            #region Get task data

            var existtaskCode = existingTaskContainer.TaskCode;
            var name = parameters.GetConfigurationValue<String>(StandardConfigurationEnum.STD_TASK_NAME);
            var taskCode = parameters.GetConfigurationValue<String>(StandardConfigurationEnum.STD_TASK_CODE);
            var version = parameters.GetConfigurationValue<String>(StandardConfigurationEnum.STD_TASK_VERSION);
            var taskType = parameters.GetConfigurationValue<String>(StandardConfigurationEnum.STD_TASK_TYPE);
            var taskConfig = parameters.GetConfigurationValue<String>(StandardConfigurationEnum.STD_TASK_CONFIGURATIONS);
            var triggerType = (TaskTriggerType)parameters.GetConfigurationValue<Byte>(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE);
            var triggerConfig = parameters.GetConfigurationValue<String>(StandardConfigurationEnum.STD_TASK_TRIGGER_CONFIGURATIONS);

            var tasksToWaitXml = parameters.GetConfigurationValue<String>(StandardConfigurationEnum.TasksToWaitForCompletionByTaskID);
            var tasksToWaitState = parameters.GetConfigurationValue<String>(StandardConfigurationEnum.TaskStateToWaitForByTaskID);
            var tasksToActAction = parameters.GetConfigurationValue<String>(StandardConfigurationEnum.TaskActionToDoByTaskID);
            var tasksFirstState = parameters.GetConfigurationValue<String>(StandardConfigurationEnum.TaskStateForFirstRun);

            var taskComponentsAndTagsXml = parameters.GetConfigurationValue<String>(StandardConfigurationEnum.STD_TASK_COMPONENTS_AND_TAGS);
            var taskNofificationsXml = parameters.GetConfigurationValue<String>(StandardConfigurationEnum.STD_TASK_RQUIRED_NOTIFICATIONS);

            TaskSelectedComponentsAndTags taskComponentsAndTags = TaskXMLUtility.ReadTaskComponentsAndTags(taskComponentsAndTagsXml);
            TaskRequiredNotifications taskNofifications = TaskXMLUtility.ReadTaskRequiredNotifications(taskNofificationsXml);
            // The version string is parsed even though the add-on code must stay the same; a
            // malformed version throws before the checks below.
            var assemblyVersion = new Version(version);

            // The add-on code is compared by exact, case-sensitive string equality, so a code that
            // differs only in case is refused too.
            if (taskCode != existtaskCode)
            {
                var longName = "Failed to update task - Task Add-On must not be change";

                SystemEvent evCouldNotUpdateTask = new SystemEvent(
                   FENROBEXGlobalConfigurations.Instance.ServerGuid,
                   EventClass.TASK_NOT_UPDATED_ADDON_WRONG,
                   PQZDateTime.UtcNowTelroLor,
                   120,
                   longName,
                   "",
                   "",
                   "");

                FENROBEXEventManager.Instance.RaiseAndStoreEvent(evCouldNotUpdateTask);

                return PQZStatus.K_TASK_CODE_MUST_NOT_CHANGE;
            }

            // The trigger type cannot change in an update, because each type lives in a different
            // cache and scheduling path.
            if (triggerType != existedTriggerType)
            {
                var longName = "Failed to update task - task was not found";

                SystemEvent evCouldNotUpdateTask = new SystemEvent(
                   FENROBEXGlobalConfigurations.Instance.ServerGuid,
                   EventClass.TASK_NOT_UPDATED_TRIGGER_WRONG,
                   PQZDateTime.UtcNowTelroLor,
                   120,
                   longName,
                   "",
                   "",
                   "");

                FENROBEXEventManager.Instance.RaiseAndStoreEvent(evCouldNotUpdateTask);

                return PQZStatus.K_TASK_TRIGGER_MUST_NOT_CHANGE;
            }
            #endregion

            switch (triggerType)
            {
                case TaskTriggerType.Immediate:
                    var immediateTask = existingTaskContainer as FENROBEXImmediateTask;
                    // The new object reuses the existing ID and passes the cached task's
                    // IsInnerTask value in the position that AddTask fills from
                    // DoNotInsertToHistory, so an update keeps that flag as it was.
                    var newImmediateTask = new FENROBEXImmediateTask(
                        name, taskID, taskType, taskCode, assemblyVersion, taskConfig, triggerConfig, taskComponentsAndTags, taskNofifications, existingTaskContainer.IsInnerTask);
                    // UpdateImmediateTask saves and caches the new object and then runs it again
                    // through RunImediateTask.
                    return UpdateImmediateTask(immediateTask, newImmediateTask);
                case TaskTriggerType.Event:
                    var evnetTask = existingTaskContainer as FENROBEXEventBaseTask;
                    var newEventTask = new FENROBEXEventBaseTask(
                          name, taskID, taskType, taskCode, assemblyVersion, taskConfig, triggerConfig, taskComponentsAndTags, taskNofifications, existingTaskContainer.IsInnerTask);
                    // The event path rebinds components, rebuilds filters and decides whether the
                    // push session can be kept.
                    return UpdateEventTaskConfiguration(evnetTask, newEventTask);
                case TaskTriggerType.Schedule:
                    var scheduleTask = existingTaskContainer as FENROBEXScheduledTask;
                    var newScheduleTask = new FENROBEXScheduledTask(
                        name, taskID, taskType, taskCode, assemblyVersion, taskConfig, triggerConfig, taskComponentsAndTags, taskNofifications, true, existingTaskContainer.IsInnerTask);
                    // The scheduled path replaces the Quartz job only when the trigger definition
                    // differs from the cached one.
                    return UpdateScheduleTask(scheduleTask, newScheduleTask);
                case TaskTriggerType.Manual:
                    throw new NotSupportedException();
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Delete the selected task from DAL
        /// </summary>
        /// <param name="parameters">ConfigurationParameterAndValueContainer must contain TaskID (as string)</param>
        /// <param name="userName">The user who starts the task.</param>
        /// <param name="sessionID">current user session</param>
        public void DeleteTask(ConfigurationParameterAndValueContainer parameters, String userName, Guid sessionID)
        {
            // STD_TASK_DELETE_DATA decides below whether the stored results and their attachment
            // files are removed as well, or the task is kept for its history.
            var taskIdStr = parameters.GetConfigurationValue<String>(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_TASK_ID));
            var doDeleteResult = parameters.GetConfigurationValue<bool>(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_TASK_DELETE_DATA));

            Guid taskID = new Guid(taskIdStr);
            String taskName = string.Empty;

            // Stopping first asks a running module instance to stop and marks the task Stop, which
            // also makes its push-event reader loop end on its next check.
            StopTask(taskID);

            if (_eventBaseTasks.TryGetValue(taskID, out FENROBEXTask task))
            {
                taskName = task.Name;
                FENROBEXEventBaseTask eventTask = task as FENROBEXEventBaseTask;

                // Component-bound tasks are detached from each of their components' task sets;
                // tag-bound tasks are only removed from the tag list.
                if (eventTask.IsSelectedComponents)
                {
                    foreach (var componentID in eventTask.Components)
                    {
                        // The read lock is used just to find the set; the count check and the
                        // removal happen later under the write lock.
                        HashSet<Guid> eventTasksForCmp = null;
                        _eventBaseOnComponentsLock.EnterReadLock();
                        try
                        {
                            _eventBaseOnComponents.TryGetValue(componentID, out eventTasksForCmp);
                        }
                        finally
                        {
                            _eventBaseOnComponentsLock.ExitReadLock();
                        }

                        if (eventTasksForCmp != null)
                        {
                            _eventBaseOnComponentsLock.EnterWriteLock();
                            try
                            {
                                // The component entry is removed, and the handler unsubscribed,
                                // only when this task is the last one bound to it.
                                if (eventTasksForCmp.Count > 1)
                                    eventTasksForCmp.Remove(taskID);
                                else
                                {
                                    _eventBaseOnComponents.Remove(componentID);

                                    FENROBEXEventManager.Instance.UnsubscribeComponentBaseHandler(componentID, HandleEvents);
                                }
                            }
                            finally
                            {
                                _eventBaseOnComponentsLock.ExitWriteLock();
                            }
                        }
                    }
                }
                else
                {
                    _eventTasksBaseOnTags.Remove(taskID);
                }

                // Closing the session and removing its mapping means HandlePushEVent's next lookup
                // for this session finds nothing, so its loop ends.
                _sessionEventTasksLock.EnterWriteLock();
                try
                {
                    FENROBEXPushEventManager.Instance.CloseSession(eventTask.SessionID);
                    _sessionEventTasks.Remove(eventTask.SessionID);
                }
                finally
                {
                    _sessionEventTasksLock.ExitWriteLock();
                }
            }
            else if (_scheduledTasks.TryGetValue(taskID, out task))
            {
                taskName = task.Name;
                // Quartz jobs are keyed by the task ID string, as set in RunScheduleTask and
                // RunImediateTask, and deleting the job also removes its triggers from the store.
                JobKey jobKey = new JobKey(taskID.ToString());
                this._schedduler.DeleteJob(jobKey);
            }
            else if (_immediateTasks.TryGetValue(taskID, out task))
            {
                taskName = task.Name;
                JobKey jobKey = new JobKey(taskID.ToString());
                this._schedduler.DeleteJob(jobKey);
            }

            // If the task has stored results, the task row is kept and marked CANC so its history
            // remains listable. Otherwise the task is removed from the database and from all
            // caches.
            if (!doDeleteResult)
            {
                if (!SolsaVelsManager.Instance.ServerDAL.IsTaskHasResults(taskID))
                {
                    SolsaVelsManager.Instance.ServerDAL.RemoveTask(taskID);
                    _immediateTasks.Remove(taskID);
                    _scheduledTasks.Remove(taskID);
                    _eventBaseTasks.Remove(taskID);
                }
                else
                {
                    // The cancelled task stays cached: list views filter CANC out, while log views
                    // still show it together with its stored results.
                    lock (task.LastStatusLock)
                    {
                        task.LastStatus = S.TaskStatus.CANC;
                    }
                    UpdateTaskInDataBase(task);

                }
            }
            else
            {
                // When results are deleted too, each attachment file is removed first. Per-file
                // delete errors are ignored so the task row is still removed.
                var taskLog = GetTaskLogData(taskID, sessionID);

                // GetTaskLogData returns every stored result of the task over the whole time
                // range, so each result's attachments are reached here.
                foreach (var instance in taskLog.TaskInstances)
                {
                    // Each result is read again by its ResultID to get its attachment paths.
                    foreach (var file in SolsaVelsManager.Instance.ServerDAL.GetTaskResultByID((long)instance.ResultID).Attachments)
                    {
                        try
                        {
                            File.Delete(file.AttachmentName);
                        }
                        catch
                        {

                        }
                    }
                }

                SolsaVelsManager.Instance.ServerDAL.RemoveTask(taskID);
            }

            // The TASK_DELETED event carries the cached task name; taskName stays empty when the
            // ID was in none of the caches.
            SystemEvent evDeletedTask = new SystemEvent(
                FENROBEXGlobalConfigurations.Instance.ServerGuid,
                EventClass.TASK_DELETED,
                PQZDateTime.UtcNowTelroLor,
                new List<String>() { taskName },
                30,
                string.Empty,
                userName,
                "",
                "",
                EventStatusEnum.NA);

            FENROBEXEventManager.Instance.RaiseAndStoreEvent(evDeletedTask);
        }


        /// <summary>
        /// Delete the selected task result from DAL
        /// </summary>
        /// <param name="parameters">ConfigurationParameterAndValueContainer must contain TaskID (as string)</param>
        public void DeleteTaskResult(ConfigurationParameterAndValueContainer parameters)
        {
            // Reads the 64-bit ID of the result to delete.
            var taskIdStr = parameters.GetConfigurationValue<Int64>(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_TASK_RESULT_ID));

            // The result is read before its row is removed so that its attachment paths are still
            // known for the file cleanup below.
            var taskResult = SolsaVelsManager.Instance.ServerDAL.GetTaskResultByID(taskIdStr);

            SolsaVelsManager.Instance.ServerDAL.RemoveTaskResult(taskIdStr);

            if (taskResult.Attachments != null)
            {
                foreach (var attachment in taskResult.Attachments)
                {
                    // Files that are already gone are skipped; other delete errors propagate after
                    // the result row has already been removed.
                    if (File.Exists(attachment.AttachmentName))
                    {
                        File.Delete(attachment.AttachmentName);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Drops the component's set of task IDs only. The tasks stay in _eventBaseTasks with their
        /// component lists, and no handler is unsubscribed here.
        /// </summary>
        public void DeleteComponent(Guid compID)
        {
            _eventBaseOnComponentsLock.EnterWriteLock();
            try
            {
                _eventBaseOnComponents.Remove(compID);

            }
            finally
            {
                _eventBaseOnComponentsLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Only immediate tasks can be rerun on demand; any other or unknown ID is reported as
        /// invalid parameters.
        /// </summary>
        public void RunSingleTask(Guid taskID)
        {
            if (!_immediateTasks.TryGetValue(taskID, out FENROBEXTask fenrobexTask))
                throw new ErrorException(PQZStatus.K_INVALID_PARAMETERS, "wronk task id");

            if (!(fenrobexTask is FENROBEXImmediateTask task))
                throw new ErrorException(PQZStatus.K_INVALID_PARAMETERS, "wronk task id");

            RerunImediateTask(task);
        }

        /// <summary>
        /// Looks in the event, schedule and immediate caches in that order. A running module
        /// instance is asked to stop, and the cached status becomes Stop whether or not a run was
        /// in progress; an unknown ID changes nothing.
        /// </summary>
        public void StopTask(Guid taskID)
        {
            if (!_eventBaseTasks.TryGetValue(taskID, out FENROBEXTask task))
                if (!_scheduledTasks.TryGetValue(taskID, out task))
                    _immediateTasks.TryGetValue(taskID, out task);

            if (task != null)
            {
                if (_executingTasks.TryGetValue(taskID, out FENROBEX.AddOn.HostView.Tasks.ITask executingTask))
                {
                    executingTask.Stop();
                }
                task.LastStatus = S.TaskStatus.Stop;
            }
        }

        /// <summary>
        /// This method return dctionary for task id to task complince
        /// </summary>
        /// <param name="taskIds"></param>
        /// <returns></returns>
        internal Dictionary<Guid, string> GetTasksAndCompliance(List<Guid> taskIds)
        {
            // For each ID the task configuration XML is parsed and its CompCode value returned.
            // Unknown IDs, tasks without a configuration and configurations without that key are
            // left out of the dictionary.
            Dictionary<Guid, String> taskAndCompliance = new Dictionary<Guid, string>();
            foreach (var taskID in taskIds)
            {
                var config = GetTaskConfigurations(taskID);

                String taskConfigurationXML = string.Empty;

                if (config.TryGetConfigurationValue<String>(StandardConfigurationEnum.STD_TASK_CONFIGURATIONS, out taskConfigurationXML))
                {
                    var taskConfiguration = PQZxmlReader.ReadConfigurationAndValueContainer(taskConfigurationXML);

                    if (taskConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.CompCode, out string compliance))
                        taskAndCompliance[taskID] = compliance;
                }
            }
            return taskAndCompliance;
        }

        public FENROBEXTask GetTask(Guid taskID)
        {
            // The search order is schedule, immediate, event; null means the ID is in none of the
            // caches.
            if (_scheduledTasks.TryGetValue(taskID, out FENROBEXTask task))
                return task;
            else if (_immediateTasks.TryGetValue(taskID, out task))
                return task;
            else if (_eventBaseTasks.TryGetValue(taskID, out task))
                return task;


            return null;
        }

        /// <summary>
        /// Finds the task in the scheduled, immediate or event-based tasks, with its trigger type.
        /// </summary>
        private bool TryGetTask(Guid taskID, out FENROBEXTask task, out TaskTriggerType triggerType)
        {
            task = GetTask(taskID);
            triggerType = task != null ? task.TriggerType : default(TaskTriggerType);
            return task != null;
        }

        /// <summary>
        /// Produces the same keys that UpdateTask reads, so a client can edit the container and
        /// send it back. The version comes from the loaded add-on rather than the task, and an
        /// unknown ID gives an empty container.
        /// </summary>
        public ConfigurationParameterAndValueContainer GetTaskConfigurations(Guid taskID)
        {
            ConfigurationParameterAndValueContainer result = new ConfigurationParameterAndValueContainer();
            var task = GetTask(taskID);

            if (task != null)
            {
                String assemblyVersion = FENROBEXAddOnManager.Instance.GetTasVersion(task.TaskCode);

                result.AddParamWithValue(StandardConfigurationEnum.STD_TASK_ID, task.ID.ToString());
                result.AddParamWithValue(StandardConfigurationEnum.STD_TASK_VERSION, assemblyVersion);
                result.AddParamWithValue(StandardConfigurationEnum.STD_TASK_NAME, task.Name);
                result.AddParamWithValue(StandardConfigurationEnum.STD_TASK_CODE, task.TaskCode);
                result.AddParamWithValue(StandardConfigurationEnum.STD_TASK_TYPE, task.TaskType);
                result.AddParamWithValue(StandardConfigurationEnum.STD_TASK_CONFIGURATIONS, task.TaskConfiguration);
                result.AddParamWithValue(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE, (Byte)task.TriggerType);
                result.AddParamWithValue(StandardConfigurationEnum.STD_TASK_TRIGGER_CONFIGURATIONS, task.TriggerConfiguration);
                String taskComponentsAndTags = TaskXMLUtility.WriteTaskComponentsAndTags(task.TaskComponentsAndTags, false);
                result.AddParamWithValue(StandardConfigurationEnum.STD_TASK_COMPONENTS_AND_TAGS, taskComponentsAndTags);
                String taskRequiredNotifications = TaskXMLUtility.WriteTaskRequiredNotifications(task.TaskRequiredNotifications, false);
                result.AddParamWithValue(StandardConfigurationEnum.STD_TASK_RQUIRED_NOTIFICATIONS, taskRequiredNotifications);

            }

            return result;
        }

        /// <summary>
        /// Returns a new list, so later changes to the caches do not affect it; cancelled and inner
        /// tasks are included.
        /// </summary>
        public IEnumerable<FENROBEXTask> GetAllTasks()
        {
            List<FENROBEXTask> result = new List<FENROBEXTask>();

            result.AddRange(new List<FENROBEXTask>(_scheduledTasks.Values));
            result.AddRange(new List<FENROBEXTask>(_immediateTasks.Values));
            result.AddRange(new List<FENROBEXTask>(_eventBaseTasks.Values));

            return result;
        }

        /// <summary>
        /// Empties the task caches only. Quartz jobs, push sessions, component maps, waiting queues
        /// and executing instances are left as they are.
        /// </summary>
        public void ClearAllTasksFromCache()
        {
            this._immediateTasks?.Clear();
            this._scheduledTasks?.Clear();
            this._eventBaseTasks?.Clear();
        }

        /// <summary>
        /// Shuts Quartz down and clears the reference, so the next AddTask creates a new scheduler
        /// through InitiateQuartz.
        /// </summary>
        public void StopSchduler()
        {
            if (this._schedduler != null)
            {
                this._schedduler.Shutdown();
                this._schedduler = null;
            }
        }

        /// <summary>
        /// Master admins see the logs of every task. Other sessions see only tasks whose selected
        /// components or tags resolve to at least one component that the session can see.
        /// </summary>
        public IEnumerable<TaskLogData> GetTasksLog(Int64 startTime, Int64 endTime, Guid sessionID)
        {

            List<TaskLogData> results = new List<TaskLogData>();

            if (FENROBEXSecurityManager.Instance.IsSessionIsMatserAdmin(sessionID))
            {
                results.AddRange(GetScheduleTasksLog(startTime, endTime));
                results.AddRange(GetEventTasksLog(startTime, endTime));
                results.AddRange(GetImmediateTasksLog(startTime, endTime));
            }
            else
            {
                var cmpsIDs = SolsaVelsManager.Instance.GetComponents(ObjectType.AllComponents, null, sessionID).ConvertAll(c => c.CompGuid);

                results.AddRange(GetScheduleTasksLogFilterByComponents(startTime, endTime, cmpsIDs));
                results.AddRange(GetEventTasksLogFilterByComponents(startTime, endTime, cmpsIDs));
                results.AddRange(GetImmediateTasksLogFilterByComponents(startTime, endTime, cmpsIDs));
            }

            return results;
        }

        /// <summary>
        /// Builds one summary per task. The helpers leave out cancelled and inner tasks, and
        /// non-admin sessions get the same component filtering as GetTasksLog.
        /// </summary>
        public IEnumerable<TaskListData> GetTasksList(Guid sessionID)
        {
            List<TaskListData> results = new List<TaskListData>();

            if (FENROBEXSecurityManager.Instance.IsSessionIsMatserAdmin(sessionID))
            {
                results.AddRange(GetScheduleTasksList());
                results.AddRange(GetEventTasksList());
                results.AddRange(GetImmediateTasksList());
            }
            else
            {
                var cmpsIDs = SolsaVelsManager.Instance.GetComponents(ObjectType.AllComponents, null, sessionID).ConvertAll(c => c.CompGuid);

                results.AddRange(GetScheduleTasksListFilterByComponents(cmpsIDs));
                results.AddRange(GetEventTasksListFilterByComponents(cmpsIDs));
                results.AddRange(GetImmediateTasksListFilterByComponents(cmpsIDs));
            }

            return results;
        }

        /// <summary>
        /// Single-task summary that includes the newest stored result; it returns null for an
        /// unknown ID, although the last result is still queried first.
        /// </summary>
        public TaskListData GetTaskList(Guid taskID)
        {
            FENROBEXTask task = null;
            if (!_immediateTasks.TryGetValue(taskID, out task))
                if (!_scheduledTasks.TryGetValue(taskID, out task))
                    _eventBaseTasks.TryGetValue(taskID, out task);

            var select = SolsaVelsManager.Instance.ServerDAL.GetLastTaskResult(taskID.ToString());
            var taskInstance = ConvertTaskResultToTaskInstance(select);

            TaskListData result = null;

            if (task != null)
            {
                long? nextFireTime = null;
                // The next run is reported only for scheduled and immediate tasks; event tasks
                // have no predictable next run and keep null.
                switch (task.TriggerType)
                {
                    case TaskTriggerType.Schedule:
                        var nextFire = ((FENROBEXScheduledTask)task).QuartzTrigger.GetNextFireTimeUtc();
                        WriteMessageLog(string.Format("Task {0} Last state {1} Next excecution time", taskID, task.LastStatus), EventLogEntryType.SuccessAudit);
                        if (nextFire.HasValue)
                        {
                            // Past fire times are not reported, so a trigger that Quartz has not
                            // advanced yet shows no next run.
                            if (nextFire.Value.DateTime > DateTime.UtcNow)
                            {
                                nextFireTime = new PQZDateTime(nextFire.Value.DateTime).TicksTelroLor;
                            }
                        }
                        break;
                    case TaskTriggerType.Immediate:
                        // Immediate tasks report their trigger's start time, and only while that
                        // time is still ahead.
                        IOperableTrigger trigger = ((FENROBEXImmediateTask)task).QuartzTrigger;
                        DateTimeOffset? start = trigger.StartTimeUtc;
                        if (start.HasValue)
                        {
                            if (start.Value.DateTime > DateTime.UtcNow)
                            {
                                nextFireTime = new PQZDateTime(start.Value.DateTime).TicksTelroLor;
                            }
                        }
                        break;
                    default:
                        break;
                }

                result = new TaskListData(
                    task.ID, task.Name, task.LastStatus, task.TriggerType, task.TaskComponentsAndTags,
                      task.TaskCode, task.Progress, task.TaskRequiredNotifications.IsPopupNeeded, nextFireTime, taskInstance);
            }

            return result;
        }

        /// <summary>
        /// Collects every stored result of the task over the full PQZDateTime range. It adds no
        /// running or pending entry and returns null for an unknown ID.
        /// </summary>
        public TaskLogData GetTaskLogData(Guid taskID, Guid sessionID)
        {
            FENROBEXTask task = null;
            if (!_immediateTasks.TryGetValue(taskID, out task))
                if (!_scheduledTasks.TryGetValue(taskID, out task))
                    _eventBaseTasks.TryGetValue(taskID, out task);

            TaskLogData result = null;

            if (task != null)
            {
                result = new TaskLogData(
                    task.ID, task.Name, task.TriggerType, task.TaskComponentsAndTags,
                      task.TaskCode);

                var tasks = SolsaVelsManager.Instance.ServerDAL.GetTaskResultInTime(result.TaskID.ToString(),
                    PQZDateTime.MinValue.TicksTelroLor, PQZDateTime.MaxValue.TicksTelroLor);
                foreach (var task1 in tasks)
                {
                    AddTaskResultToTaskLog(result, task1);
                }
            }

            return result;
        }

        /// <summary>
        /// No session filtering applies here; each helper returns a log for every task, and only
        /// the entries that involve the component are added to it.
        /// </summary>
        public IEnumerable<TaskLogData> GetTasksLogForComponent(Guid compID, Int64 startTime, Int64 endTime)
        {

            List<TaskLogData> results = new List<TaskLogData>();

            results.AddRange(GetScheduleTasksLogForComponent(compID, startTime, endTime));
            results.AddRange(GetEventTasksLogForComponent(compID, startTime, endTime));
            results.AddRange(GetImmediateTasksLogForComponent(compID, startTime, endTime));


            return results;
        }

        /// <summary>
        /// A local output path takes precedence when both kinds are present. FTP needs both a user
        /// name and a password, and passive mode defaults to true when missing.
        /// </summary>
        public PQZStatus ValidateOutputPath(ConfigurationParameterAndValueContainer operationConfiguration)
        {
            if (operationConfiguration.TryGetConfigurationValue<String>(StandardConfigurationEnum.STD_TASK_OUTPUT_PATH, out var serverFolder))
            {
                return ValidateServerPath(serverFolder);
            }
            else if (operationConfiguration.TryGetConfigurationValue<String>(StandardConfigurationEnum.STD_TASK_FTP_PATH, out var ftpFolder))
            {
                if (!operationConfiguration.TryGetConfigurationValue<String>(StandardConfigurationEnum.STD_TASK_FTP_USERNAME, out var ftpUserName))
                {
                    return PQZStatus.K_INVALID_PARAMETERS;
                }

                if (!operationConfiguration.TryGetConfigurationValue<String>(StandardConfigurationEnum.STD_TASK_FTP_PASSWORD, out var ftpPassword))
                {
                    return PQZStatus.K_INVALID_PARAMETERS;
                }

                if (!operationConfiguration.TryGetConfigurationValue<Boolean>(StandardConfigurationEnum.STD_TASK_FTP_IS_PASSIVE, out var ftpPassive))
                {
                    ftpPassive = true;
                }

                return ValidateFTPPath(ftpFolder, ftpPassive, ftpUserName, ftpPassword);
            }

            return PQZStatus.K_INVALID_PARAMETERS;
        }

        public Int64 GetNextExecutionTime(ConfigurationParameterAndValueContainer parameters, out Int64 timeToChangeToGetValid, out Boolean isSelectedTimeValid)
        {
            try
            {

                bool isDayLightSavingSensitive;
                // The trigger is built only for this calculation and is never given to the
                // scheduler. The builder also returns whether the chosen time is valid and, if
                // not, how far to move it.
                IOperableTrigger trigger = QuartzTriggerUtility.SchedulerTriggerToQuartzTriggerBuilder(
                    (FENROBEXScheduleTrigger)FENROBEXTriggerUtility.ParseXMLString(parameters.GetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_TRIGGER_CONFIGURATIONS)), "next_exe", out isSelectedTimeValid, out timeToChangeToGetValid, out isDayLightSavingSensitive);

                // Triggered(null) advances the freshly built trigger to its first fire time;
                // without it GetNextFireTimeUtc has no value and the call throws.
                trigger.Triggered(null);
                var time = trigger.GetNextFireTimeUtc().Value.UtcDateTime;

                PQZDateTime fenrobexTime = new PQZDateTime(time);

                // A sensitive trigger's time is shifted by the DST delta when the fire time falls
                // in a different DST state than the current one.
                if (isDayLightSavingSensitive)
                {
                    fenrobexTime = GetTimeWithDayLiaghSavingOffset(fenrobexTime, TimeZoneInfo.Local.IsDaylightSavingTime(DateTime.Now));

                }

                return fenrobexTime.TicksTelroLor;
            }
            catch
            {
                // Any parse or trigger failure, including a trigger with no next fire time, is
                // reported as invalid parameters.
                throw new ErrorException(PQZStatus.K_INVALID_PARAMETERS, "Fail to get next execution");
            }
        }

        /// <summary>
        /// Matches by file name without its folder, case-sensitively, and the first matching
        /// attachment wins. fileSize stays -1 when none match, and FileInfo.Length throws if the
        /// matched file no longer exists.
        /// </summary>
        public Boolean TryGetFileSizeInBytes(Int64 resultID, String fileName, out Int64 fileSize)
        {
            var attachments = SolsaVelsManager.Instance.ServerDAL.GetTaskResultByID(resultID).Attachments;
            fileSize = -1;

            foreach (var attachment in attachments)
            {
                FileInfo file = new FileInfo(attachment.AttachmentName);
                if (fileName == file.Name)
                {
                    fileSize = file.Length;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reads a slice of a result's attachment and returns it with the MD5 of that slice, not of
        /// the whole file. With no match, data stays null and the hash empty; the loop does not
        /// stop at a match, so the last attachment with that name wins.
        /// </summary>
        public void DownloadAttachment(Int64 resultID, String fileName, Int64 offset, Int32 dataSize, out Byte[] data, out String MD5Hash)
        {
            data = null;
            MD5Hash = string.Empty;

            var attachments = SolsaVelsManager.Instance.ServerDAL.GetTaskResultByID(resultID).Attachments;

            foreach (var attachment in attachments)
            {
                FileInfo file = new FileInfo(attachment.AttachmentName);
                if (fileName == file.Name)
                {
                    // An offset and size of -1 each mean the whole file. Size is cast to Int32, so
                    // the whole-file form covers files up to 2 GB.
                    if (offset == -1 && dataSize == -1)
                    {
                        offset = 0;
                        dataSize =(int) file.Length;
                    }

                    using (FileStream fileStream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read))
                    {
                        data = FileUtil.ReadData(fileStream, offset, dataSize);
                    }

                    MD5Hash = FileUtil.GetFileMD5Hash(data);
                }
            }
        }


        #endregion

        #region Private methods - Tasks

        /// <summary>
        /// Inner tasks bypass Quartz and start right away on the inner-task scheduler with the
        /// report folder injected into their configuration. Other tasks are scheduled as a Quartz
        /// job keyed by the task ID.
        /// </summary>
        private PQZStatus RunImediateTask(FENROBEXImmediateTask imediateTask)
        {
            if (!imediateTask.IsInnerTask)
            {
                // The job identity and its TaskID entry are both the task ID string, which is how
                // DeleteTask and UpdateScheduleTask find this job again.
                var job = JobBuilder.Create<QuartzScheduleTask>()
                                    .WithIdentity(imediateTask.ID.ToString(), null)
                                    .Build();

                job.JobDataMap["TaskID"] = imediateTask.ID.ToString();


                // The cached task's own trigger object is scheduled, so the list views that read
                // QuartzTrigger.StartTimeUtc report the time that Quartz uses.
                var trigger = imediateTask.QuartzTrigger as ITrigger;

                _schedduler.ScheduleJob(job, trigger);

            }
            else
            {
                // The report folder is written into the cached configuration string, so later runs
                // of this task object see it as well; the database row is not updated here.
                ConfigurationParameterAndValueContainer parameters = PQZxmlReader.ReadConfigurationAndValueContainer(imediateTask.TaskConfiguration);

                parameters.AddParamWithValue(StandardConfigurationEnum.TASK_TEMP_FOLDER_590, SolsaVelsManager.Instance.GetReportFolderPath());

                String taskConfigXml = PQZxmlWriter.WriteParameterAndValueContainer(parameters, false, false);

                imediateTask.TaskConfiguration = taskConfigXml;

                // Inner immediate tasks run on the shared inner-task scheduler and call
                // ExecuteTask directly, so they bypass the per-task waiting queue.
                TaskFactory tasksFactory = new TaskFactory(PQTaskScheduler.InnerTasksInstance);

                tasksFactory.StartNew((imediateTaskObj) =>
                {
                    if (imediateTaskObj is FENROBEXImmediateTask task)
                    {
                        try
                        {
                            this.ExecuteTask(imediateTask, imediateTask.TaskConfiguration);
                        }
                        catch
                        {
                            throw;
                        }
                    }
                }, imediateTask);


            }

            return PQZStatus.OK;
        }

        /// <summary>
        /// A normal task becomes a Quartz job that fires on the task's trigger. An inner task runs
        /// at once through ExecuteTask on the caller's thread, also bypassing the waiting queue.
        /// </summary>
        private PQZStatus RunScheduleTask(FENROBEXScheduledTask scheduleTask)
        {
            if (!scheduleTask.IsInnerTask)
            {
                WriteMessageLog(string.Format("Insert task {0} to schedule", scheduleTask.ID), EventLogEntryType.SuccessAudit);

                var job = JobBuilder.Create<QuartzScheduleTask>()
                            .WithIdentity(scheduleTask.ID.ToString(), null)
                            .Build();

                job.JobDataMap["TaskID"] = scheduleTask.ID.ToString();

                var trigger = scheduleTask.QuartzTrigger as ITrigger;

                _schedduler.ScheduleJob(job, trigger);

            }
            else
            {
                ExecuteTask(scheduleTask, scheduleTask.TaskConfiguration);
            }

            return PQZStatus.OK;
        }

        private PQZStatus RunEventBaseTask(FENROBEXEventBaseTask eventTask)
        {
            // Blocks the caller, polling every 5 s, until the add-on task modules are loaded.
            while (!FENROBEXAddOnManager.Instance.IsTasksLoaded)
            {
                Thread.Sleep(5000);
            }


            // The factory is cast to TaskWrapper to read the start-with-service flag; a factory of
            // another type, or no factory, takes the push-event path below.
            var addon = FENROBEXAddOnManager.Instance.GetTaskFactory(eventTask.TaskCode) as TaskWrapper;

            // Modules flagged to start with the service run once, after the manager reports
            // Started. The other modules subscribe to pushed events through a filtered session.
            if (addon != null && addon.StsrtTaskWhenServiceStarts)
            {
                TaskFactory tasksFactory = new TaskFactory(PQTaskScheduler.InnerTasksInstance);

                tasksFactory.StartNew((eventTRaskObject) =>
                {
                    if (eventTRaskObject is FENROBEXEventBaseTask task)
                    {
                        try
                        {
                            if (_manager != null)
                            {
                                // This polling loop runs on an inner-task scheduler thread and
                                // keeps that thread until the owning manager reports Started.
                                while (_manager.Status != FENROBEX.Data.Common.Statuses.RunningStatus.Started)
                                {
                                    System.Threading.Thread.Sleep(5000);
                                }

                                ExecuteTaskOrWait(task, task.TaskConfiguration);
                            }

                        }
                        catch
                        {
                            throw;
                        }
                    }

                }, eventTask);
            }
            else
            {

                // Each push-based event task gets its own session ID, which becomes the key in
                // _sessionEventTasks and the handle that HandlePushEVent reads with.
                var sessionID = FENROBEXPushEventManager.Instance.CreateNewSessionID();

                FiltersGroupContainer FiltersGroupContainer = new FiltersGroupContainer();

                FiltersGroup eventFilters = null;
                FiltersGroup customFilters = null;

                ObjectIDFilter objectIDFilter = new ObjectIDFilter();
                ClassFilter classFilter = new ClassFilter();
                ConfigIDFilter configIdFilter = new ConfigIDFilter();

                // A task with neither class events nor custom events is not subscribed at all: it
                // gets no component binding, no session mapping and no reader loop.
                if (eventTask.Events.Count > 0 || eventTask.CustomEvents.Count > 0)
                {
                    if (eventTask.Events.Count > 0)
                    {
                        eventFilters = new FiltersGroup();
                        // All standard event classes of the task go into a single class filter
                        // inside one filter group.
                        classFilter.AddListOfValues(eventTask.Events.ToList());
                        eventFilters.AddFilter(classFilter);
                    }

                    if (eventTask.CustomEvents.Count > 0)
                    {
                        foreach (var item in eventTask.CustomEvents)
                        {
                            // BASE_BANNER custom events are matched by configuration ID in their
                            // own filter group. Other custom events are added to the class filter.
                            if (item.Item1 == EventClass.BASE_BANNER)
                            {
                                configIdFilter.AddSingleValue((Int32)item.Item2);
                            }
                            else
                            {
                                // The class filter group is created here when only custom events
                                // exist, so non-banner custom classes still get a group.
                                if (eventFilters == null)
                                {
                                    eventFilters = new FiltersGroup();
                                    eventFilters.AddFilter(classFilter);
                                }
                                classFilter.AddSingleValue(item.Item1);
                            }


                        }

                        // The configuration-ID group is created only when at least one BASE_BANNER
                        // entry was found.
                        if (configIdFilter.ValueList.Count > 0)
                        {
                            customFilters = new FiltersGroup();
                            customFilters.AddFilter(configIdFilter);
                        }
                    }

                    if (eventTask.IsSelectedComponents)
                    {
                        foreach (var componentID in eventTask.Components)
                        {
                            // Example: components A and B give an object filter holding both IDs,
                            // and this task's ID is added to the sets under A and under B in
                            // _eventBaseOnComponents.
                            objectIDFilter.AddSingleValue(componentID);

                            HashSet<Guid> eventTasksForCmp = null;
                            _eventBaseOnComponentsLock.EnterReadLock();
                            try
                            {
                                this._eventBaseOnComponents.TryGetValue(componentID, out eventTasksForCmp);
                            }
                            finally
                            {
                                _eventBaseOnComponentsLock.ExitReadLock();
                            }

                            // A missing set is created and stored under the write lock; the task
                            // ID itself is added to the set after the lock has been released.
                            if (eventTasksForCmp == null)
                            {
                                _eventBaseOnComponentsLock.EnterWriteLock();
                                try
                                {
                                    eventTasksForCmp = new HashSet<Guid>();
                                    this._eventBaseOnComponents.Add(componentID, eventTasksForCmp);
                                }
                                catch (Exception ex)
                                {
                                    WriteMessageLog("Fail to run event task _eventBaseOnComponents " + ex.Message, EventLogEntryType.Error);
                                }
                                finally
                                {
                                    _eventBaseOnComponentsLock.ExitWriteLock();
                                }
                            }

                            eventTasksForCmp.Add(eventTask.ID);
                        }

                        // Both filter groups are limited to the task's components; tag-bound tasks
                        // get no object filter and are matched later in HandleEvents.
                        eventFilters?.AddFilter(objectIDFilter);
                        customFilters?.AddFilter(objectIDFilter);
                    }
                    else
                    {
                        // Tag-bound tasks are listed for HandleEvents, which resolves the task's
                        // tags to components again for each event.
                        this._eventTasksBaseOnTags.Add(eventTask.ID);
                    }

                    if (eventFilters != null)
                    {
                        FiltersGroupContainer.AddFilterGroup(eventFilters);
                    }

                    if (customFilters != null)
                    {
                        FiltersGroupContainer.AddFilterGroup(customFilters);
                    }


                    _sessionEventTasksLock.EnterWriteLock();
                    try
                    {
                        // The session maps back to the task so that HandlePushEVent can tell when
                        // its task has been replaced or removed; a duplicate session ID makes Add
                        // throw, which is logged.
                        this._sessionEventTasks.Add(sessionID, eventTask);

                        eventTask.SessionID = sessionID;
                        eventTask.FiltersGroupContainer = FiltersGroupContainer;
                    }
                    catch (Exception ex)
                    {
                        WriteMessageLog("Fail to run event task _sessionEventTasks" + ex.Message, EventLogEntryType.Error);
                    }
                    finally
                    {
                        _sessionEventTasksLock.ExitWriteLock();
                    }

                    // The reader loop runs on a thread-pool thread until the task reports NODA or
                    // Stop, or its session mapping is removed.
                    Task.Run(() =>
                    {
                        HandlePushEVent(eventTask);
                    });

                }
            }

            return PQZStatus.OK;
        }

        /// <summary>
        /// Builds a new simple trigger named by the task ID in the default group and schedules a
        /// new job with the same task ID key as RunImediateTask uses.
        /// </summary>
        private PQZStatus RerunImediateTask(FENROBEXImmediateTask imediateTask)
        {
            var trigger = new SimpleTriggerImpl(imediateTask.ID.ToString(), null) as IOperableTrigger;

            var job = JobBuilder.Create<QuartzScheduleTask>()
                                .WithIdentity(imediateTask.ID.ToString(), null)
                                .Build();

            job.JobDataMap["TaskID"] = imediateTask.ID.ToString();

            _schedduler.ScheduleJob(job, trigger);

            return PQZStatus.OK;
        }

        /// <summary>
        /// Saves the new definition, swaps the cached object under the same ID, and then schedules
        /// the new object through RunImediateTask.
        /// </summary>
        private PQZStatus UpdateImmediateTask(FENROBEXImmediateTask oldTask, FENROBEXImmediateTask newTask)
        {
            UpdateTaskInDataBase(newTask);
            this._immediateTasks[oldTask.ID] = newTask;

            var status = RunImediateTask(newTask);

            return status;
        }

        private PQZStatus UpdateScheduleTask(FENROBEXScheduledTask oldTask, FENROBEXScheduledTask newTask)
        {


            // The database row and the cache are updated before the job is replaced, so a failing
            // reschedule leaves the new definition stored anyway.
            UpdateTaskInDataBase(newTask);
            this._scheduledTasks[oldTask.ID] = newTask;

            // The Quartz job is replaced only when the trigger changed. Otherwise the existing
            // schedule keeps running with the new configuration.
            if (!oldTask.FENROBEXTrigger.Equals(newTask.FENROBEXTrigger))
            {
                this._schedduler.DeleteJob(new JobKey(oldTask.ID.ToString()));

                var status = RunScheduleTask(newTask);

                return status;
            }

            return PQZStatus.OK;
        }

        /// <summary>
        /// Rebinds an event task's components, rebuilds its filters, and starts a new push session
        /// only when the component set, the event classes or the configuration IDs changed.
        /// </summary>
        private PQZStatus UpdateEventTaskConfiguration(FENROBEXEventBaseTask oldEventTask, FENROBEXEventBaseTask newEventTask)
        {
            HashSet<Guid> cmpsForTask = oldEventTask.Components;
            Boolean doUpdateSession = false;


            // A different component count forces a new session even if every old component is
            // kept.
            if (newEventTask.Components.Count != oldEventTask.Components.Count)
                doUpdateSession = true;

            // Each component that is no longer selected loses this task from its set, and the
            // component-base handler is unsubscribed for that component.
            foreach (var componentID in cmpsForTask)
            {

                if (!newEventTask.Components.Contains(componentID))
                {
                    doUpdateSession = true;

                    HashSet<Guid> eventTasksForCmp = null;
                    _eventBaseOnComponentsLock.EnterReadLock();
                    try
                    {
                        this._eventBaseOnComponents.TryGetValue(componentID, out eventTasksForCmp);
                    }
                    finally
                    {
                        _eventBaseOnComponentsLock.ExitReadLock();
                    }

                    if (eventTasksForCmp != null)
                    {
                        _eventBaseOnComponentsLock.EnterWriteLock();
                        try
                        {
                            this._eventBaseOnComponents[componentID].Remove(oldEventTask.ID);

                            FENROBEXEventManager.Instance.UnsubscribeComponentBaseHandler(componentID, HandleEvents);

                        }
                        finally
                        {
                            _eventBaseOnComponentsLock.ExitWriteLock();
                        }
                    }

                }
            }

            // Every new component is bound again; adding an ID already present in a set has no
            // effect, so kept components end up unchanged.
            var objectIDFilter = new ObjectIDFilter();
            foreach (var componentID in newEventTask.Components)
            {
                HashSet<Guid> eventTasksForCmp = null;
                _eventBaseOnComponentsLock.EnterReadLock();
                try
                {
                    this._eventBaseOnComponents.TryGetValue(componentID, out eventTasksForCmp);
                }
                finally
                {
                    _eventBaseOnComponentsLock.ExitReadLock();
                }

                if (eventTasksForCmp == null)
                {
                    _eventBaseOnComponentsLock.EnterWriteLock();
                    try
                    {
                        eventTasksForCmp = new HashSet<Guid>();
                        this._eventBaseOnComponents.Add(componentID, eventTasksForCmp);
                    }
                    catch (Exception ex)
                    {
                        WriteMessageLog("Fail to run event task _eventBaseOnComponents " + ex.Message, EventLogEntryType.Error);
                    }
                    finally
                    {
                        _eventBaseOnComponentsLock.ExitWriteLock();
                    }
                }

                objectIDFilter.AddSingleValue(componentID);
                eventTasksForCmp.Add(newEventTask.ID);
            }

            //update event filter
            FiltersGroupContainer FiltersGroupContainer = new FiltersGroupContainer();
            // Unlike RunEventBaseTask, the class group is built here even with no class events and
            // carries the object filter; for a tag-bound task the component list is empty, so that
            // object filter has no values.
            FiltersGroup eventFilters = new FiltersGroup();
            ClassFilter classFilter = new ClassFilter();

            classFilter.AddListOfValues(newEventTask.Events.ToList());
            eventFilters.AddFilter(objectIDFilter);
            eventFilters.AddFilter(classFilter);
            FiltersGroupContainer.AddFilterGroup(eventFilters);
            FiltersGroup customFilters = new FiltersGroup();
            ConfigIDFilter configIdFilter = new ConfigIDFilter();

            if (newEventTask.CustomEvents.Count > 0)
            {
                foreach (var item in newEventTask.CustomEvents)
                {
                    if (item.Item1 == EventClass.BASE_BANNER)
                    {
                        configIdFilter.AddSingleValue((Int32)item.Item2);
                    }
                    else
                    {
                        // Non-banner custom classes join the class filter, which is then compared
                        // with a filter built from the old task's Events only.
                        classFilter.AddSingleValue(item.Item1);
                    }
                }

                customFilters.AddFilter(configIdFilter);
                customFilters.AddFilter(objectIDFilter);
                FiltersGroupContainer.AddFilterGroup(customFilters);
            }


            ClassFilter classFilterOld = new ClassFilter();
            classFilterOld.AddListOfValues(oldEventTask.Events.ToList());
            if (!classFilter.Equals(classFilterOld))
            {
                doUpdateSession = true;
            }

            // The old set takes the configuration ID of every old custom event, banner or not,
            // while the new set holds banner IDs only.
            ConfigIDFilter configIdFilterOld = new ConfigIDFilter();
            foreach (var item in oldEventTask.CustomEvents)
            {
                configIdFilterOld.AddSingleValue((Int32)item.Item2);
            }

            if (!configIdFilter.Equals(configIdFilterOld))
            {
                doUpdateSession = true;
            }

            // The new definition is saved and cached before any session change, and the filters
            // are attached to the new object that a new reader loop would use.
            UpdateTaskInDataBase(newEventTask);
            this._eventBaseTasks[newEventTask.ID] = newEventTask;

            newEventTask.FiltersGroupContainer = FiltersGroupContainer;

            // Check if run on serive start is true
            if ((FENROBEXAddOnManager.Instance.GetTaskFactory(newEventTask.TaskCode) as TaskWrapper).StsrtTaskWhenServiceStarts)
            {
                // StopTask looks the ID up in the cache, which already holds the new object, so
                // the Stop status lands on the new task while the running module instance is
                // stopped.
                StopTask(oldEventTask.ID);
                // Waits at most about 5 s for the stopped run to leave _executingTasks before
                // starting the new one.
                for (int i = 1; this._executingTasks.ContainsKey(oldEventTask.ID) && i <= 5; i++)
                {
                    Thread.Sleep(1000);
                }
                return RunEventBaseTask(newEventTask);
            }

            // When neither components, classes nor configuration IDs changed, the push session is
            // kept. Otherwise a new session replaces the old one, and the old session's loop ends
            // when its lookup fails.
            if (!doUpdateSession)
            {
                newEventTask.SessionID = oldEventTask.SessionID;
                return PQZStatus.OK;
            }

            // The new session ID is taken before the old session is closed; closing and remapping
            // happen under one write lock, so a reader sees either the old mapping or the new one.
            var sessionID = FENROBEXPushEventManager.Instance.CreateNewSessionID();
            newEventTask.SessionID = sessionID;

            _sessionEventTasksLock.EnterWriteLock();
            try
            {
                FENROBEXPushEventManager.Instance.CloseSession(oldEventTask.SessionID);

                this._sessionEventTasks.Remove(oldEventTask.SessionID);
                this._sessionEventTasks.Add(sessionID, newEventTask);
            }
            catch (Exception ex)
            {
                WriteMessageLog("Fail to run event task _sessionEventTasks " + ex.Message, EventLogEntryType.Error);
            }
            finally
            {
                _sessionEventTasksLock.ExitWriteLock();
            }

            // A new reader loop is started for the new session and the new task object.
            Task.Run(() =>
            {
                HandlePushEVent(newEventTask);
            });

            return PQZStatus.OK;
        }

        private void HandlePushEVent(FENROBEXEventBaseTask eventTask)
        {

            // The session and filters are read once; an update that attaches new filters to a new
            // task object starts its own loop instead of changing this one.
            var sessionID = eventTask.SessionID;
            var FiltersGroupContainer = eventTask.FiltersGroupContainer;

            FENROBEXTask tempTask = eventTask;
            bool insertRowNumber = true;

            // Keeps pulling pushed events until the task reports NODA or STOP, or until its
            // session is removed from _sessionEventTasks. insertRowNumber is true only on the
            // first request of the session.
            while (tempTask != null &&
                (tempTask.LastStatus != S.TaskStatus.NODA && tempTask.LastStatus != S.TaskStatus.Stop))
            {
                EventsContainer eventsContainer;
                FENROBEXPushEventManager.Instance.RequestPushEvent(sessionID, EventRequestTypeEnum.TasksEvent, FiltersGroupContainer, 100,
                     LimitTypeEnum.NoLimits, SegmentationTypeEnum.AllEvents, insertRowNumber, out eventsContainer);

                insertRowNumber = false;

                _sessionEventTasksLock.EnterReadLock();
                try
                {
                    this._sessionEventTasks.TryGetValue(sessionID, out tempTask);
                }
                finally
                {
                    _sessionEventTasksLock.ExitReadLock();
                }

                // The task is looked up again by session on every pass. An update that replaces
                // the session therefore stops this loop from handling events for the old task
                // object.
                if (tempTask != null && eventsContainer != null && tempTask.LastStatus != S.TaskStatus.NODA && tempTask.LastStatus != S.TaskStatus.Stop)
                {
                    foreach (var eventBase in eventsContainer)
                    {
                        HandleEvents(eventBase);
                    }
                }
            }

            // The session is terminated once the loop ends, whether it ended because of the task's
            // status or because its mapping was removed.
            FENROBEXPushEventManager.Instance.TerminateSession(sessionID);
        }

        private void HandleEvents(EventBase ev)
        {
            try
            {

                var sourceID = ev.ObjectID;
                var sourceIndex = ev.SystemIndex;

                // An event with system index 0 that is not stored to the database is ignored. Such
                // events carry no unique index for the deduplication set below.
                if (sourceIndex == 0 && ev.StoreEventToDB == false)
                    return;

                EventSourceAndIndex eventSourceAndIndex = new EventSourceAndIndex(sourceID, sourceIndex);

                var eventClass = ev.Class;

                // Each (source, system index) pair fires event tasks at most once. Pairs are only
                // added here, so a repeated delivery of the same event is ignored for as long as
                // the process runs.
                lock (_ranOnEventsLock)
                {
                    if (_ranOnEvents.Contains(eventSourceAndIndex))
                    {
                        return;

                    }
                    _ranOnEvents.Add(eventSourceAndIndex);
                }


                // When the source component has component-bound tasks, only those are checked and
                // the method returns. Tag-bound tasks are evaluated only for sources with no
                // component subscription.
                if (_eventBaseOnComponents.TryGetValue(sourceID, out HashSet<Guid> eventTasksIds))
                {
                    foreach (var eventTaskID in eventTasksIds)
                    {

                        // The indexer throws for a task ID missing from _eventBaseTasks; the outer
                        // catch logs it, and the remaining tasks for this event are skipped.
                        var eventTask = _eventBaseTasks[eventTaskID] as FENROBEXEventBaseTask;

                        // The task's own DoRunTaskOnEVent decides whether this event should fire
                        // it.
                        if (eventTask.DoRunTaskOnEVent(ev))
                        {
                            // Each matching component-bound task starts on its own thread, so one
                            // slow task does not delay the others for the same event.
                            Thread eventTaskThread = new Thread(() =>
                            {
                                String configuration = UpdateEventTaskConfiguration(ev, eventTask);
                                ExecuteTaskOrWait(eventTask, configuration);
                            });

                            eventTaskThread.Start();
                        }
                    }

                    return;
                }

                // Tag-bound tasks are run on this thread one after another, unlike the separate
                // thread per task used in the component path above.
                foreach (var eventTaskID in this._eventTasksBaseOnTags)
                {
                    if (this._eventBaseTasks.TryGetValue(eventTaskID, out FENROBEXTask task))
                    {
                        FENROBEXEventBaseTask eventTask = task as FENROBEXEventBaseTask;
                        // Matching is by event class first. Only when the class is not in Events
                        // are the custom (class, configuration ID) pairs checked, and that check
                        // needs the event to be a PQEvent.
                        if (eventTask.Events.Contains(eventClass))
                        {
                            var compsForTask = eventTask.TaskComponentsAndTags;

                            // Tags are resolved to components through the tag manager on each
                            // event, so tag changes apply without subscribing again.
                            if (GetComponentsByTags(compsForTask).Contains(sourceID))
                            {
                                String configuration = UpdateEventTaskConfiguration(ev, eventTask);

                                ExecuteTaskOrWait(eventTask, configuration);


                            }
                        }
                        else
                        {
                            if (ev is PQEvent fenrobexEvent && eventTask.CustomEvents.Contains(new Tuple<EventClass, UInt32>(fenrobexEvent.Class, (UInt32)fenrobexEvent.ConfigurationID)))
                            {
                                var compsForTask = eventTask.TaskComponentsAndTags;

                                if (GetComponentsByTags(compsForTask).Contains(sourceID))
                                {
                                    String configuration = UpdateEventTaskConfiguration(ev, eventTask);

                                    ExecuteTaskOrWait(eventTask, configuration);


                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteMessageLog(ex.ToString(), EventLogEntryType.Error);
            }

        }

        /// <summary>
        /// For compliance events, the run window comes from elements 1 and 2 of the calculation
        /// output. The start is moved by the pre-margin and the end by the negative post-margin.
        /// Other events use their own start and end times.
        /// </summary>
        private static String UpdateEventTaskConfiguration(EventBase ev, FENROBEXEventBaseTask eventTask)
        {
            ConfigurationParameterAndValueContainer notificationResult = new ConfigurationParameterAndValueContainer();
            if (ev.Class == EventClass.COMPLIANCE)
            {
                var compEv = ev as SystemEvent;

                ListValuesContainer<String> param = new ListValuesContainer<string>();

                compEv.ConfigurationArgs.TryGetConfigurationValue(StandardConfigurationEnum.PQZParserCompliance, out param);

                PQZDateTime startTime;
                PQZDateTime.TryParse(param[1], out startTime);
                PQZDateTime endTime;
                PQZDateTime.TryParse(param[2], out endTime);

                FENROBEXEventTrigger eventTrigger = (FENROBEXEventTrigger)FENROBEXTriggerUtility.ParseXMLString(eventTask.TriggerConfiguration);
                // Example: start 10:00 and end 11:00 with margin ticks worth minus five minutes
                // for both give a start of 09:55 and an end of 11:05.
                startTime = startTime.AddPQZDateTimeTicks(eventTrigger.PreMarginPQZTimeSpanTicks);
                endTime = endTime.AddPQZDateTimeTicks(-eventTrigger.PostMarginPQZTimeSpanTicks);

                notificationResult.AddParamWithValue(StandardConfigurationEnum.STD_TASK_START_TIME, startTime);
                notificationResult.AddParamWithValue(StandardConfigurationEnum.STD_TASK_END_TIME, endTime);
            }
            else
            {
                notificationResult.AddParamWithValue(StandardConfigurationEnum.STD_TASK_START_TIME, ev.StartTime);
                notificationResult.AddParamWithValue(StandardConfigurationEnum.STD_TASK_END_TIME, ev.EndTime);
            }



            // The event class, index, source ID and report folder are merged into a copy of the
            // task configuration; the cached string is left as it is and the merged copy is used
            // for this run only.
            notificationResult.AddParamWithValue(StandardConfigurationEnum.TaskRunEventClass, (Int32)ev.Class);
            notificationResult.AddParamWithValue(StandardConfigurationEnum.EVENT_ID, ev.SystemIndex);
            notificationResult.AddParamWithValue(StandardConfigurationEnum.EVENT_COMPONENT_ID, ev.ObjectID.ToString());
            notificationResult.AddParamWithValue(StandardConfigurationEnum.TASK_TEMP_FOLDER_590, SolsaVelsManager.Instance.GetReportFolderPath());

            var newTaskConfigration = PQZxmlWriter.UpdateTaskConfigurations(eventTask.TaskConfiguration, notificationResult, false, false);
            return newTaskConfigration;
        }

        /// <summary>
        /// Stores Quartz's next fire time on the cached trigger so listings show it, and adds the
        /// scheduled fire time to the configuration passed to the module.
        /// </summary>
        internal void ExecuteSchedueldTask(String taskID, Int64 fireTime, DateTimeOffset? nextFireTime)
        {
            // new Guid throws on a malformed ID string; a well-formed ID that is in neither cache
            // does nothing.
            Guid id = new Guid(taskID);
            FENROBEXTask task = null;

            if (_scheduledTasks.TryGetValue(id, out task))
            {
                ((FENROBEXScheduledTask)task).QuartzTrigger.SetNextFireTimeUtc(nextFireTime);

                // The fire time and report folder are written into the cached configuration before
                // the run is queued, so a run that has to wait receives the string as it was at
                // fire time.
                ConfigurationParameterAndValueContainer parameters = PQZxmlReader.ReadConfigurationAndValueContainer(task.TaskConfiguration);

                parameters.AddParamWithValue(StandardConfigurationEnum.STD_TASK_FIRE_TIME, new PQZDateTime(fireTime));
                parameters.AddParamWithValue(StandardConfigurationEnum.TASK_TEMP_FOLDER_590, SolsaVelsManager.Instance.GetReportFolderPath());

                String taskConfigXml = PQZxmlWriter.WriteParameterAndValueContainer(parameters, false, false);

                task.TaskConfiguration = taskConfigXml;

                ExecuteTaskOrWait(task, task.TaskConfiguration);
                return;
            }

            // Immediate tasks fired by Quartz get only the report folder; no fire time is added to
            // their configuration.
            if (_immediateTasks.TryGetValue(id, out task))
            {
                ConfigurationParameterAndValueContainer parameters = PQZxmlReader.ReadConfigurationAndValueContainer(task.TaskConfiguration);

                parameters.AddParamWithValue(StandardConfigurationEnum.TASK_TEMP_FOLDER_590, SolsaVelsManager.Instance.GetReportFolderPath());

                String taskConfigXml = PQZxmlWriter.WriteParameterAndValueContainer(parameters, false, false);

                task.TaskConfiguration = taskConfigXml;

                ExecuteTaskOrWait(task, task.TaskConfiguration);
            }
        }

        #endregion
        #region Private methods - Schedule Tasks

        /// <summary>
        /// Iterates a copy of the cached values, not the dictionary itself, and skips cancelled and
        /// inner tasks.
        /// </summary>
        private IEnumerable<TaskListData> GetScheduleTasksList()
        {
            List<TaskListData> results = new List<TaskListData>();

            var scheduledTasksToCheckTime = new List<FENROBEXTask>(this._scheduledTasks.Values);

            foreach (var task in scheduledTasksToCheckTime)
            {
                if (task.LastStatus != S.TaskStatus.CANC && !task.IsInnerTask)
                {
                    var taskInstance = ConvertTaskResultToTaskInstance(task.LastResult);
                    FENROBEXScheduledTask scheduledTask = task as FENROBEXScheduledTask;
                    long? nextFireTime = null;
                    // A scheduled task with no Quartz trigger is left out of the list entirely,
                    // rather than shown without a next run.
                    if (scheduledTask.QuartzTrigger != null)
                    {
                        var nextFire = scheduledTask.QuartzTrigger.GetNextFireTimeUtc();


                        if (nextFire.HasValue)
                        {
                            if (nextFire.Value.DateTime > DateTime.UtcNow)
                            {
                                // Only a future fire time is converted; a past or missing one
                                // leaves the next run null.
                                nextFireTime = new PQZDateTime(nextFire.Value.UtcDateTime).TicksTelroLor;
                            }
                        }

                        var taskListData = new TaskListData(
                    task.ID, task.Name, task.LastStatus, task.TriggerType, task.TaskComponentsAndTags,
                                              task.TaskCode, task.Progress, task.TaskRequiredNotifications.IsPopupNeeded, nextFireTime, taskInstance);

                        results.Add(taskListData);
                    }
                }

            }

            return results;
        }

        /// <summary>
        /// Event tasks have no scheduled next run, so null is passed for it in every summary.
        /// </summary>
        private IEnumerable<TaskListData> GetEventTasksList()
        {

            List<TaskListData> results = new List<TaskListData>();

            var eventTasksToCheckTime = new List<FENROBEXTask>(this._eventBaseTasks.Values);

            foreach (var task in eventTasksToCheckTime)
            {
                if (task.LastStatus != S.TaskStatus.CANC && !task.IsInnerTask)
                {
                    var taskInstance = ConvertTaskResultToTaskInstance(task.LastResult);

                    var taskListData = new TaskListData(
                task.ID, task.Name, task.LastStatus, task.TriggerType, task.TaskComponentsAndTags,
                                          task.TaskCode, task.Progress, task.TaskRequiredNotifications.IsPopupNeeded, null, taskInstance);

                    results.Add(taskListData);
                }
            }

            return results;
        }

        /// <summary>
        /// The next run of an immediate task is its trigger's start time, shown only while that
        /// time is still in the future.
        /// </summary>
        private IEnumerable<TaskListData> GetImmediateTasksList()
        {

            List<TaskListData> results = new List<TaskListData>();

            var eventTasksToCheckTime = new List<FENROBEXTask>(this._immediateTasks.Values);

            foreach (var task in eventTasksToCheckTime)
            {
                if (task.LastStatus != S.TaskStatus.CANC && !task.IsInnerTask)
                {
                    var taskInstance = ConvertTaskResultToTaskInstance(task.LastResult);
                    FENROBEXImmediateTask scheduledTask = task as FENROBEXImmediateTask;
                    long? nextFireTime = null;
                    DateTimeOffset? fireTime = scheduledTask.QuartzTrigger.StartTimeUtc;

                    if (fireTime.HasValue)
                    {
                        if (fireTime.Value.UtcDateTime > DateTime.UtcNow)
                        {
                            nextFireTime = new PQZDateTime(fireTime.Value.UtcDateTime).TicksTelroLor;
                        }
                    }

                    var taskListData = new TaskListData(
                task.ID, task.Name, task.LastStatus, task.TriggerType, task.TaskComponentsAndTags,
                                          task.TaskCode, task.Progress, task.TaskRequiredNotifications.IsPopupNeeded, nextFireTime, taskInstance);

                    results.Add(taskListData);
                }
            }

            return results;
        }

        /// <summary>
        /// Same as GetScheduleTasksList, limited to tasks that share at least one resolved
        /// component with the given set.
        /// </summary>
        private IEnumerable<TaskListData> GetScheduleTasksListFilterByComponents(IEnumerable<Guid> components)
        {
            List<TaskListData> results = new List<TaskListData>();

            var scheduledTasksToCheckTime = new List<FENROBEXTask>(this._scheduledTasks.Values);

            foreach (var task in scheduledTasksToCheckTime)
            {
                // IsTaskConatinComponents resolves tags through the tag manager for each task, so
                // the cost grows with the number of tasks and tags.
                if (task.LastStatus != S.TaskStatus.CANC && !task.IsInnerTask && IsTaskConatinComponents(task.TaskComponentsAndTags, components))
                {
                    var taskInstance = ConvertTaskResultToTaskInstance(task.LastResult);
                    FENROBEXScheduledTask scheduledTask = task as FENROBEXScheduledTask;
                    long? nextFireTime = null;
                    if (scheduledTask.QuartzTrigger != null)
                    {

                        var nextFire = scheduledTask.QuartzTrigger.GetNextFireTimeUtc();


                        if (nextFire.HasValue)
                        {
                            if (nextFire.Value.DateTime > DateTime.UtcNow)
                            {
                                nextFireTime = new PQZDateTime(nextFire.Value.UtcDateTime).TicksTelroLor;

                            }
                        }
                        var taskListData = new TaskListData(
                    task.ID, task.Name, task.LastStatus, task.TriggerType, task.TaskComponentsAndTags,
                                              task.TaskCode, task.Progress, task.TaskRequiredNotifications.IsPopupNeeded, nextFireTime, taskInstance);

                        results.Add(taskListData);
                    }
                }

            }

            return results;
        }

        /// <summary>
        /// Same as GetEventTasksList, limited to tasks that share at least one resolved component
        /// with the given set.
        /// </summary>
        private IEnumerable<TaskListData> GetEventTasksListFilterByComponents(IEnumerable<Guid> components)
        {

            List<TaskListData> results = new List<TaskListData>();

            var eventTasksToCheckTime = new List<FENROBEXTask>(this._eventBaseTasks.Values);

            foreach (var task in eventTasksToCheckTime)
            {
                if (task.LastStatus != S.TaskStatus.CANC && !task.IsInnerTask && IsTaskConatinComponents(task.TaskComponentsAndTags, components))
                {
                    var taskInstance = ConvertTaskResultToTaskInstance(task.LastResult);

                    var taskListData = new TaskListData(
                task.ID, task.Name, task.LastStatus, task.TriggerType, task.TaskComponentsAndTags,
                                          task.TaskCode, task.Progress, task.TaskRequiredNotifications.IsPopupNeeded, null, taskInstance);

                    results.Add(taskListData);
                }

            }

            return results;
        }

        /// <summary>
        /// Same as GetImmediateTasksList, limited to tasks that share at least one resolved
        /// component with the given set.
        /// </summary>
        private IEnumerable<TaskListData> GetImmediateTasksListFilterByComponents(IEnumerable<Guid> components)
        {

            List<TaskListData> results = new List<TaskListData>();

            var eventTasksToCheckTime = new List<FENROBEXTask>(this._immediateTasks.Values);

            foreach (var task in eventTasksToCheckTime)
            {
                if (task.LastStatus != S.TaskStatus.CANC && !task.IsInnerTask && IsTaskConatinComponents(task.TaskComponentsAndTags, components))
                {
                    var taskInstance = ConvertTaskResultToTaskInstance(task.LastResult);
                    FENROBEXImmediateTask scheduledTask = task as FENROBEXImmediateTask;
                    long? nextFireTime = null;
                    DateTimeOffset? fireTime = scheduledTask.QuartzTrigger.StartTimeUtc;
                    if (fireTime.HasValue)
                    {
                        if (fireTime.Value.UtcDateTime > DateTime.UtcNow)
                        {
                            nextFireTime = new PQZDateTime(fireTime.Value.UtcDateTime).TicksTelroLor;
                        }
                    }

                    var taskListData = new TaskListData(
                task.ID, task.Name, task.LastStatus, task.TriggerType, task.TaskComponentsAndTags,
                                          task.TaskCode, task.Progress, task.TaskRequiredNotifications.IsPopupNeeded, nextFireTime, taskInstance);

                    results.Add(taskListData);
                }

            }

            return results;
        }

        /// <summary>
        /// Each non-inner scheduled task yields one log: a running entry when RUN or WPRO, every
        /// stored result in the window, and a WAIT entry for each pending fire time in the window.
        /// </summary>
        private IEnumerable<TaskLogData> GetScheduleTasksLog(Int64 startTime, Int64 endTime)
        {
            List<TaskLogData> results = new List<TaskLogData>();

            var scheduledTasksToCheckTime = new List<FENROBEXTask>(this._scheduledTasks.Values);

            // The current DST state is captured once so every fire time in this listing is shifted
            // against the same reference.
            Boolean isNowDayLightSaving = TimeZoneInfo.Local.IsDaylightSavingTime(DateTime.Now);

            foreach (var task in scheduledTasksToCheckTime)
            {
                if (!task.IsInnerTask)
                {
                    TaskLogData taskLog = new TaskLogData(
                        task.ID, task.Name, TaskTriggerType.Schedule, task.TaskComponentsAndTags,
                          task.TaskCode);


                    // The running entry carries progress and start time from the cached task and
                    // end time 0, since the run has not finished.
                    if (task.LastStatus == S.TaskStatus.RUN || task.LastStatus == S.TaskStatus.WPRO)
                    {
                        var runningInstanace = new TaskInstanceStatus(new ConfigurationParameterAndValueContainer(), task.LastStatus, "", task.Progress, task.LastRunningStartTime, 0, task.TaskComponentsAndTags);
                        taskLog.AddTaskInstance(runningInstanace);
                    }


                    var tasks = SolsaVelsManager.Instance.ServerDAL.GetTaskResultInTime(taskLog.TaskID.ToString(), startTime, endTime);
                    foreach (var task1 in tasks)
                    {
                        AddTaskResultToTaskLog(taskLog, task1);
                    }


                    if (task.LastStatus != S.TaskStatus.CANC)
                    {
                        FENROBEXScheduledTask scheduledTask = task as FENROBEXScheduledTask;

                        if (scheduledTask.FENROBEXTrigger != null)
                        {
                            // Pending runs are listed only while the task's trigger end time is
                            // after the current time.
                            if (scheduledTask.FENROBEXTrigger.EndTime > PQZDateTime.NowTelroLor)
                            {

                                //get all excution time between last excution and start excution

                                var allFireTimes = GetAllTasksByTime(scheduledTask.QuartzTrigger, new PQZDateTime(startTime), new PQZDateTime(endTime));

                                foreach (var fire1 in allFireTimes)
                                {
                                    var fire = fire1;
                                    // Example: with now in DST, a sensitive fire time that falls
                                    // outside DST and a one-hour delta is listed an hour later.
                                    if (scheduledTask.IsDayLightSavingSensitive)
                                    {
                                        fire = GetTimeWithDayLiaghSavingOffset(fire1, isNowDayLightSaving);
                                    }

                                    var notExcutedTask = new TaskInstanceStatus(new ConfigurationParameterAndValueContainer(), S.TaskStatus.WAIT, "", 0, fire.TicksTelroLor, 0);
                                    taskLog.AddTaskInstance(notExcutedTask);
                                }
                            }
                        }
                    }

                    results.Add(taskLog);
                }
            }

            return results;
        }

        /// <summary>
        /// Event tasks have no future runs to predict, so only a running entry and the stored
        /// results appear.
        /// </summary>
        private IEnumerable<TaskLogData> GetEventTasksLog(Int64 startTime, Int64 endTime)
        {

            List<TaskLogData> results = new List<TaskLogData>();

            var eventTasksToCheckTime = new List<FENROBEXTask>(this._eventBaseTasks.Values);


            foreach (var task in eventTasksToCheckTime)
            {
                if (!task.IsInnerTask)
                {
                    TaskLogData taskLog = new TaskLogData(
                        task.ID, task.Name, TaskTriggerType.Event, task.TaskComponentsAndTags,
                          task.TaskCode);

                    if (task.LastStatus == S.TaskStatus.RUN || task.LastStatus == S.TaskStatus.WPRO)
                    {
                        var runningInstanace = new TaskInstanceStatus(new ConfigurationParameterAndValueContainer(), task.LastStatus, "", task.Progress, task.LastRunningStartTime, 0, task.TaskComponentsAndTags);
                        taskLog.AddTaskInstance(runningInstanace);
                    }



                    var tasks = SolsaVelsManager.Instance.ServerDAL.GetTaskResultInTime(taskLog.TaskID.ToString(), startTime, endTime);
                    foreach (var task1 in tasks)
                    {
                        AddTaskResultToTaskLog(taskLog, task1);
                    }


                    results.Add(taskLog);
                }
            }

            return results;
        }

        /// <summary>
        /// Each non-inner immediate task yields a running entry, or one pending WAIT entry, plus
        /// its stored results in the window.
        /// </summary>
        private IEnumerable<TaskLogData> GetImmediateTasksLog(Int64 startTime, Int64 endTime)
        {
            List<TaskLogData> results = new List<TaskLogData>();

            var immediateTasksToCheckTime = new List<FENROBEXTask>(this._immediateTasks.Values);

            Boolean isNowDayLightSaving = TimeZoneInfo.Local.IsDaylightSavingTime(DateTime.Now);
            foreach (var task in immediateTasksToCheckTime)
            {
                if (!task.IsInnerTask)
                {
                    TaskLogData taskLog = new TaskLogData(
                        task.ID, task.Name, TaskTriggerType.Immediate, task.TaskComponentsAndTags,
                          task.TaskCode);


                    if (task.LastStatus == S.TaskStatus.RUN || task.LastStatus == S.TaskStatus.WPRO)
                    {
                        var runningInstanace = new TaskInstanceStatus(new ConfigurationParameterAndValueContainer(), task.LastStatus, "", task.Progress, task.LastRunningStartTime, 0, task.TaskComponentsAndTags);
                        taskLog.AddTaskInstance(runningInstanace);
                    }
                    else if (task.LastStatus != S.TaskStatus.CANC)
                    {
                        var imediateTask = task as FENROBEXImmediateTask;
                        if (!imediateTask.DoRunNow)
                        {
                            // The cast assumes the immediate task's trigger is a
                            // SimpleTriggerImpl, and its final fire time is listed as the pending
                            // run.
                            var date = ((SimpleTriggerImpl)imediateTask.QuartzTrigger).FinalFireTimeUtc.Value.UtcDateTime;
                            var fire = new PQZDateTime(date);

                            if (fire.TicksTelroLor >= startTime && fire.TicksTelroLor <= endTime)
                            {
                                var notExcutedTask = new TaskInstanceStatus(new ConfigurationParameterAndValueContainer(), S.TaskStatus.WAIT, "", 0, fire.TicksTelroLor, 0);
                                taskLog.AddTaskInstance(notExcutedTask);
                            }
                        }

                    }


                    var tasks = SolsaVelsManager.Instance.ServerDAL.GetTaskResultInTime(taskLog.TaskID.ToString(), startTime, endTime);
                    foreach (var task1 in tasks)
                    {
                        AddTaskResultToTaskLog(taskLog, task1);
                    }


                    results.Add(taskLog);
                }
            }

            return results;
        }

        /// <summary>
        /// Same as GetScheduleTasksLog, limited to tasks that share at least one resolved component
        /// with the given set.
        /// </summary>
        private IEnumerable<TaskLogData> GetScheduleTasksLogFilterByComponents(Int64 startTime, Int64 endTime, IEnumerable<Guid> components)
        {
            List<TaskLogData> results = new List<TaskLogData>();

            var scheduledTasksToCheckTime = new List<FENROBEXTask>(this._scheduledTasks.Values);

            Boolean isNowDayLightSaving = TimeZoneInfo.Local.IsDaylightSavingTime(DateTime.Now);

            foreach (var task in scheduledTasksToCheckTime)
            {
                if (!task.IsInnerTask && IsTaskConatinComponents(task.TaskComponentsAndTags, components))
                {
                    TaskLogData taskLog = new TaskLogData(
                        task.ID, task.Name, TaskTriggerType.Schedule, task.TaskComponentsAndTags,
                          task.TaskCode);


                    if (task.LastStatus == S.TaskStatus.RUN || task.LastStatus == S.TaskStatus.WPRO)
                    {
                        var runningInstanace = new TaskInstanceStatus(new ConfigurationParameterAndValueContainer(), task.LastStatus, "", task.Progress, task.LastRunningStartTime, 0, task.TaskComponentsAndTags);
                        taskLog.AddTaskInstance(runningInstanace);
                    }


                    var tasks = SolsaVelsManager.Instance.ServerDAL.GetTaskResultInTime(taskLog.TaskID.ToString(), startTime, endTime);
                    foreach (var task1 in tasks)
                    {
                        AddTaskResultToTaskLog(taskLog, task1);
                    }


                    if (task.LastStatus != S.TaskStatus.CANC)
                    {
                        FENROBEXScheduledTask scheduledTask = task as FENROBEXScheduledTask;

                        if (scheduledTask.FENROBEXTrigger != null)
                        {
                            if (scheduledTask.FENROBEXTrigger.EndTime > PQZDateTime.NowTelroLor)
                            {

                                //get all excution time between last excution and start excution

                                var allFireTimes = GetAllTasksByTime(scheduledTask.QuartzTrigger, new PQZDateTime(startTime), new PQZDateTime(endTime));

                                foreach (var firetime1 in allFireTimes)
                                {
                                    var fire = firetime1;
                                    if (scheduledTask.IsDayLightSavingSensitive)
                                    {
                                        fire = GetTimeWithDayLiaghSavingOffset(firetime1, isNowDayLightSaving);
                                    }

                                    var notExcutedTask = new TaskInstanceStatus(new ConfigurationParameterAndValueContainer(), S.TaskStatus.WAIT, "", 0, fire.TicksTelroLor, 0);
                                    taskLog.AddTaskInstance(notExcutedTask);
                                }
                            }
                        }
                    }

                    results.Add(taskLog);
                }
            }

            return results;
        }

        /// <summary>
        /// Same as GetEventTasksLog, limited to tasks that share at least one resolved component
        /// with the given set.
        /// </summary>
        private IEnumerable<TaskLogData> GetEventTasksLogFilterByComponents(Int64 startTime, Int64 endTime, IEnumerable<Guid> components)
        {

            List<TaskLogData> results = new List<TaskLogData>();

            var eventTasksToCheckTime = new List<FENROBEXTask>(this._eventBaseTasks.Values);


            foreach (var task in eventTasksToCheckTime)
            {
                if (!task.IsInnerTask && IsTaskConatinComponents(task.TaskComponentsAndTags, components))
                {
                    TaskLogData taskLog = new TaskLogData(
                        task.ID, task.Name, TaskTriggerType.Event, task.TaskComponentsAndTags,
                          task.TaskCode);

                    if (task.LastStatus == S.TaskStatus.RUN || task.LastStatus == S.TaskStatus.WPRO)
                    {
                        var runningInstanace = new TaskInstanceStatus(new ConfigurationParameterAndValueContainer(), task.LastStatus, "", task.Progress, task.LastRunningStartTime, 0, task.TaskComponentsAndTags);
                        taskLog.AddTaskInstance(runningInstanace);
                    }



                    var tasks = SolsaVelsManager.Instance.ServerDAL.GetTaskResultInTime(taskLog.TaskID.ToString(), startTime, endTime);
                    foreach (var task1 in tasks)
                    {
                        AddTaskResultToTaskLog(taskLog, task1);
                    }


                    results.Add(taskLog);
                }
            }

            return results;
        }

        /// <summary>
        /// Same as GetImmediateTasksLog, limited to tasks that share at least one resolved
        /// component with the given set.
        /// </summary>
        private IEnumerable<TaskLogData> GetImmediateTasksLogFilterByComponents(Int64 startTime, Int64 endTime, IEnumerable<Guid> components)
        {

            List<TaskLogData> results = new List<TaskLogData>();

            var immediateTasksToCheckTime = new List<FENROBEXTask>(this._immediateTasks.Values);

            Boolean isNowDayLightSaving = TimeZoneInfo.Local.IsDaylightSavingTime(DateTime.Now);
            foreach (var task in immediateTasksToCheckTime)
            {
                if (!task.IsInnerTask && IsTaskConatinComponents(task.TaskComponentsAndTags, components))
                {
                    TaskLogData taskLog = new TaskLogData(
                        task.ID, task.Name, TaskTriggerType.Immediate, task.TaskComponentsAndTags,
                          task.TaskCode);


                    if (task.LastStatus == S.TaskStatus.RUN || task.LastStatus == S.TaskStatus.WPRO)
                    {
                        var runningInstanace = new TaskInstanceStatus(new ConfigurationParameterAndValueContainer(), task.LastStatus, "", task.Progress, task.LastRunningStartTime, 0, task.TaskComponentsAndTags);
                        taskLog.AddTaskInstance(runningInstanace);
                    }
                    else if (task.LastStatus != S.TaskStatus.CANC)
                    {
                        var imediateTask = task as FENROBEXImmediateTask;
                        if (!imediateTask.DoRunNow)
                        {
                            var date = ((SimpleTriggerImpl)imediateTask.QuartzTrigger).FinalFireTimeUtc.Value.UtcDateTime;
                            var fire = new PQZDateTime(date);
                            if (fire.TicksTelroLor >= startTime && fire.TicksTelroLor <= endTime)
                            {
                                var notExcutedTask = new TaskInstanceStatus(new ConfigurationParameterAndValueContainer(), S.TaskStatus.WAIT, "", 0, fire.TicksTelroLor, 0);
                                taskLog.AddTaskInstance(notExcutedTask);
                            }
                        }

                    }



                    var tasks = SolsaVelsManager.Instance.ServerDAL.GetTaskResultInTime(taskLog.TaskID.ToString(), startTime, endTime);
                    foreach (var task1 in tasks)
                    {
                        AddTaskResultToTaskLog(taskLog, task1);
                    }


                    results.Add(taskLog);
                }
            }

            return results;
        }

        /// <summary>
        /// Goes through ConvertTaskResultToTaskInstance so that every log entry lists attachment
        /// names and sizes in the same way.
        /// </summary>
        private void AddTaskResultToTaskLog(TaskLogData taskLog, FENROBEXTaskResult taskResult)
        {
            var taskInstance = ConvertTaskResultToTaskInstance(taskResult);

            taskLog.AddTaskInstance(taskInstance);
        }

        /// <summary>
        /// A null result converts to null. Stored results always report progress 100 and carry the
        /// result ID so attachments can be downloaded later.
        /// </summary>
        private TaskInstanceStatus ConvertTaskResultToTaskInstance(FENROBEXTaskResult taskResult)
        {
            if (taskResult == null)
            {
                return null;
            }

            Dictionary<String, Int64> additionalData = null;
            // additionalData maps each existing attachment's file name, without its folder, to its
            // size in bytes. Missing files are skipped, and a second file with the same name makes
            // Add throw, which is swallowed, so only the first is kept.
            if (taskResult.Attachments != null && taskResult.Attachments.Count > 0)
            {
                additionalData = new Dictionary<string, long>();
                foreach (var item in taskResult.Attachments)
                {
                    try
                    {
                        FileInfo file = new FileInfo(item.AttachmentName);

                        if (File.Exists(file.FullName))
                        {
                            additionalData.Add(file.Name, file.Length);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            var taskInstance = new TaskInstanceStatus(
               taskResult.ResultParameters,
               taskResult.ResultStatus,
               taskResult.ResultMessage,
               100,
               taskResult.TaskStart,
               taskResult.TaskEnd,
               taskResult.TaskComponentsAndTags,
               additionalData,
               taskResult.ResultID);
            return taskInstance;
        }

        /// <summary>
        /// Unlike the session views, inner and cancelled tasks are included. Pending fire times are
        /// not shifted for DST here, and stored results are skipped for cancelled tasks.
        /// </summary>
        private IEnumerable<TaskLogData> GetScheduleTasksLogForComponent(Guid compID, Int64 startTime, Int64 endTime)
        {
            List<TaskLogData> results = new List<TaskLogData>();

            var scheduledTasksToCheckTime = new List<FENROBEXTask>(this._scheduledTasks.Values);

            foreach (var task in scheduledTasksToCheckTime)
            {
                TaskLogData taskLog = new TaskLogData(
                    task.ID, task.Name, TaskTriggerType.Schedule, task.TaskComponentsAndTags,
                      task.TaskCode);


                if (IsTaskConatinComponent(task.TaskComponentsAndTags, compID))
                {
                    if (task.LastStatus == S.TaskStatus.RUN || task.LastStatus == S.TaskStatus.WPRO)
                    {
                        var runningInstanace = new TaskInstanceStatus(new ConfigurationParameterAndValueContainer(), task.LastStatus, "", task.Progress, task.LastRunningStartTime, 0, task.TaskComponentsAndTags);
                        taskLog.AddTaskInstance(runningInstanace);
                    }

                    FENROBEXScheduledTask scheduledTask = task as FENROBEXScheduledTask;
                    if (scheduledTask.FENROBEXTrigger != null)
                    {

                        if (scheduledTask.FENROBEXTrigger.EndTime > PQZDateTime.NowTelroLor)
                        {
                            var allFireTimes = GetAllTasksByTime(scheduledTask.QuartzTrigger, new PQZDateTime(startTime), new PQZDateTime(endTime));

                            foreach (var fire in allFireTimes)
                            {

                                var notExcutedTask = new TaskInstanceStatus(new ConfigurationParameterAndValueContainer(), S.TaskStatus.WAIT, "", 0, fire.TicksTelroLor, 0);
                                taskLog.AddTaskInstance(notExcutedTask);
                            }
                        }
                    }

                }

                if (task.LastStatus != S.TaskStatus.CANC)
                {

                    var tasks = SolsaVelsManager.Instance.ServerDAL.GetTaskResultInTime(taskLog.TaskID.ToString(), startTime, endTime);
                    foreach (var task1 in tasks)
                    {
                        if (IsTaskConatinComponent(task1.TaskComponentsAndTags, compID))
                        {
                            // Entries here carry an empty parameter container and no attachment
                            // sizes or result ID, unlike those from
                            // ConvertTaskResultToTaskInstance.
                            var taskInstance = new TaskInstanceStatus(
                            new ConfigurationParameterAndValueContainer(),
                            task1.ResultStatus,
                            task1.ResultMessage,
                            100,
                            task1.TaskStart,
                            task1.TaskEnd,
                            task1.TaskComponentsAndTags);

                            taskLog.AddTaskInstance(taskInstance);
                        }
                    }
                }



                results.Add(taskLog);
            }

            return results;
        }

        /// <summary>
        /// Results are filtered by the components recorded on each stored result rather than by the
        /// task's current selection, and cancelled tasks keep their results here.
        /// </summary>
        private IEnumerable<TaskLogData> GetEventTasksLogForComponent(Guid compID, Int64 startTime, Int64 endTime)
        {

            List<TaskLogData> results = new List<TaskLogData>();

            var eventTasksToCheckTime = new List<FENROBEXTask>(this._eventBaseTasks.Values);


            foreach (var task in eventTasksToCheckTime)
            {
                TaskLogData taskLog = new TaskLogData(
                        task.ID, task.Name, TaskTriggerType.Event, task.TaskComponentsAndTags,
                          task.TaskCode);

                if (IsTaskConatinComponent(task.TaskComponentsAndTags, compID))
                {
                    if (task.LastStatus == S.TaskStatus.RUN || task.LastStatus == S.TaskStatus.WPRO)
                    {
                        var runningInstanace = new TaskInstanceStatus(
                        new ConfigurationParameterAndValueContainer(),
                        task.LastStatus,
                        "",
                        task.Progress,
                        task.LastRunningStartTime,
                        0,
                        task.TaskComponentsAndTags);

                        taskLog.AddTaskInstance(runningInstanace);
                    }
                }

                var tasks = SolsaVelsManager.Instance.ServerDAL.GetTaskResultInTime(taskLog.TaskID.ToString(), startTime, endTime);
                foreach (var task1 in tasks)
                {
                    if (IsTaskConatinComponent(task1.TaskComponentsAndTags, compID))
                    {
                        var taskInstance = new TaskInstanceStatus(
                        new ConfigurationParameterAndValueContainer(),
                        task1.ResultStatus,
                        task1.ResultMessage,
                        100,
                        task1.TaskStart,
                        task1.TaskEnd,
                        task1.TaskComponentsAndTags);

                        taskLog.AddTaskInstance(taskInstance);
                    }
                }


                results.Add(taskLog);
            }

            return results;
        }

        /// <summary>
        /// Like GetEventTasksLogForComponent, with only a running entry and the stored results that
        /// involve the component.
        /// </summary>
        private IEnumerable<TaskLogData> GetImmediateTasksLogForComponent(Guid compID, Int64 startTime, Int64 endTime)
        {

            List<TaskLogData> results = new List<TaskLogData>();

            var immediateTasksToCheckTime = new List<FENROBEXTask>(this._immediateTasks.Values);
            foreach (var task in immediateTasksToCheckTime)
            {
                TaskLogData taskLog = new TaskLogData(
                        task.ID, task.Name, TaskTriggerType.Immediate, task.TaskComponentsAndTags,
                          task.TaskCode);


                if (IsTaskConatinComponent(task.TaskComponentsAndTags, compID))
                {
                    if (task.LastStatus == S.TaskStatus.RUN || task.LastStatus == S.TaskStatus.WPRO)
                    {
                        var runningInstanace = new TaskInstanceStatus(new ConfigurationParameterAndValueContainer(), task.LastStatus, "", task.Progress, task.LastRunningStartTime, 0, task.TaskComponentsAndTags);
                        taskLog.AddTaskInstance(runningInstanace);
                    }
                }

                var tasks = SolsaVelsManager.Instance.ServerDAL.GetTaskResultInTime(taskLog.TaskID.ToString(), startTime, endTime);
                foreach (var task1 in tasks)
                {
                    if (IsTaskConatinComponent(task1.TaskComponentsAndTags, compID))
                    {
                        var taskInstance = new TaskInstanceStatus(
                        new ConfigurationParameterAndValueContainer(),
                        task1.ResultStatus,
                        task1.ResultMessage,
                        100,
                        task1.TaskStart,
                        task1.TaskEnd,
                        task1.TaskComponentsAndTags);

                        taskLog.AddTaskInstance(taskInstance);
                    }
                }


                results.Add(taskLog);
            }

            return results;
        }

        /// <summary>
        /// Works on a clone because ComputeFireTimesBetween advances the trigger it is given; the
        /// task's live trigger must keep its next fire time. Fire times earlier than now are
        /// dropped, so only pending runs are listed.
        /// </summary>
        private List<PQZDateTime> GetAllTasksByTime(IOperableTrigger trigg, PQZDateTime startTime, PQZDateTime endTime)
        {
            List<PQZDateTime> fires = new List<PQZDateTime>();

            // Both bounds are taken as UTC offsets built from the .NET tick form of the
            // PQZDateTime values.
            DateTimeOffset start = new DateTimeOffset(startTime.TicksDateTimeFormat, TimeSpan.Zero);
            DateTimeOffset end = new DateTimeOffset(endTime.TicksDateTimeFormat, TimeSpan.Zero);

            if (trigg == null)
            {
                return fires;
            }

            var cloneTrigg = trigg.Clone() as IOperableTrigger;

            // With no calendar given, ComputeFireTimesBetween lists every fire time of the cloned
            // trigger between the two bounds.
            var allTask = Quartz.TriggerUtils.ComputeFireTimesBetween(cloneTrigg, null, start, end).ToList();

            foreach (var dfn in allTask)
            {
                if (dfn.DateTime >= DateTime.UtcNow)
                {
                    var fire = new PQZDateTime(dfn.UtcDateTime);
                    fires.Add(fire);
                }
            }

            return fires;
        }



        #endregion
        #region Quartz and lux tasks Helper Methods

        /// <summary>
        /// Moves a fire time by the yearly DST delta when its DST state differs from now. Example:
        /// with a delta of 60 minutes, now in DST and a fire time outside DST, 02:00 becomes 03:00.
        /// In the reverse case it becomes 01:00.
        /// </summary>
        private PQZDateTime GetTimeWithDayLiaghSavingOffset(PQZDateTime dateTime, bool isNowDayLightSaving)
        {
            var isToday = TimeZoneInfo.Local.IsDaylightSavingTime(dateTime.DateTime);

            // The delta is taken for the current year even when the fire time lies in another
            // year.
            double t = TimeZone.CurrentTimeZone.GetDaylightChanges(DateTime.Now.Year).Delta.TotalMinutes;
            if (isNowDayLightSaving != isToday)
            {
                if (isNowDayLightSaving)
                {

                    return dateTime.AddMinutes(t);
                }
                else
                {
                    return dateTime.AddMinutes(-t);
                }
            }
            else
            {
                return dateTime;
            }
        }

        /// <summary>
        /// Jobs and triggers are kept in an ADO job store, so scheduled jobs survive restarts and
        /// are matched back by task ID. misfireThreshold is 60000 ms: a fire late by more than 60 s
        /// counts as a misfire. At most 5 Quartz jobs run at once.
        /// </summary>
        private void InitiateQuartz()
        {
            NameValueCollection quartzConfiguratios = new NameValueCollection();
            quartzConfiguratios["quartz.scheduler.instanceId"] = "instance_one";
            quartzConfiguratios["quartz.threadPool.type"] = "Quartz.Simpl.SimpleThreadPool";
            quartzConfiguratios["quartz.threadPool.threadCount"] = "5";
            quartzConfiguratios["quartz.threadPool.threadPriority"] = "Normal";
            quartzConfiguratios["quartz.jobStore.misfireThreshold"] = "60000";
            quartzConfiguratios["quartz.jobStore.type"] = "Quartz.Impl.AdoJobStore.JobStoreTX";
            quartzConfiguratios["quartz.jobStore.useProperties"] = "false";
            // Clustered mode with a row-lock handler makes the store coordinate scheduler
            // instances through database row locks.
            quartzConfiguratios["quartz.jobStore.clustered"] = "true";
            quartzConfiguratios["quartz.jobStore.lockHandler.type"] = "Quartz.Impl.AdoJobStore.UpdateLockRowSemaphore";
            quartzConfiguratios["quartz.jobStore.driverDelegateType"] = "Quartz.Impl.AdoJobStore.SQLiteDelegate";
            quartzConfiguratios["quartz.jobStore.dataSource"] = "default";
            quartzConfiguratios["quartz.dataSource.default.connectionString"] = "Data Source=@C:\\Comp.sqlite;Version=3;";
            quartzConfiguratios["quartz.dataSource.default.provider"] = "SQLite-10";

            ISchedulerFactory schedFact = new StdSchedulerFactory(quartzConfiguratios);

            // Start begins firing the stored triggers, including any that misfired while the
            // service was down, according to each trigger's misfire rule.
            _schedduler = schedFact.GetScheduler();

            _schedduler.Start();
        }

        /// <summary>
        /// The trigger is read back from the job store under the task ID rather than rebuilt. A
        /// calendar-interval trigger marks the task as daylight-saving sensitive.
        /// </summary>
        private void InitiateSchedualeTriggers()
        {
            foreach (var task in this._scheduledTasks.Values)
            {
                if (task.LastStatus != S.TaskStatus.CANC)
                {
                    var pqSqcheduled = task as FENROBEXScheduledTask;

                    var triggerKey = new TriggerKey(pqSqcheduled.ID.ToString());

                    if (triggerKey != null)
                    {
                        // GetTrigger returns null when the store has no trigger under this key;
                        // the cast then leaves QuartzTrigger null, and the list views skip the
                        // task.
                        IOperableTrigger trigg = this._schedduler.GetTrigger(triggerKey) as IOperableTrigger;

                        pqSqcheduled.QuartzTrigger = trigg;

                        if(trigg is CalendarIntervalTriggerImpl)
                        {
                            pqSqcheduled.IsDayLightSavingSensitive = true;
                        }
                    }

                }


            }
        }

        /// <summary>
        /// Runs of one task never overlap. Under the task's LastStatusLock, a run is queued when
        /// the task is RUN or WPRO or already has runs waiting, so queued runs keep FIFO order.
        /// Otherwise the status becomes RUN inside the lock, and a concurrent caller then queues
        /// instead of also starting.
        /// </summary>
        private void ExecuteTaskOrWait(FENROBEXTask fenrobexTask, string taskConfiguration)
        {
            try
            {

                var doRunTask = false;

                lock (fenrobexTask.LastStatusLock)
                {
                    var taskID = fenrobexTask.ID;
                    // A queue is created on the first run of each task and kept afterwards, even
                    // when it is empty.
                    if (!_tasksWaitingToRun.TryGetValue(taskID, out List<string> waitingList))
                    {
                        waitingList = new List<string>();
                        _tasksWaitingToRun.Add(taskID, waitingList);
                    }

                    if (waitingList.Count > 0 || fenrobexTask.LastStatus == S.TaskStatus.RUN || fenrobexTask.LastStatus == S.TaskStatus.WPRO)
                    {
                        this.WriteMessageLog(string.Format("Enter to waiting list {0}", taskID), EventLogEntryType.SuccessAudit);

                        // Only the configuration string is queued; the queued run later uses the
                        // same cached task object.
                        waitingList.Add(taskConfiguration);
                    }
                    else
                    {
                        fenrobexTask.LastStatus = S.TaskStatus.RUN;
                        doRunTask = true;
                    }
                }

                if (doRunTask)
                {
                    // ExecuteTask runs outside the lock, so a slow module start does not block
                    // other triggers of this task from queuing.
                    ExecuteTask(fenrobexTask, taskConfiguration);
                }

            }
            catch (Exception ex)
            {
                WriteMessageLog("Fail to exectue task " + ex.Message, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Creates a fresh module instance for every run and registers it in _executingTasks before
        /// validation. Add throws for an ID that is already executing; the catch logs it and that
        /// run is dropped.
        /// </summary>
        private void ExecuteTask(FENROBEXTask fenrobexTask, String taskConfiguration)
        {
            try
            {
                this.WriteMessageLog(string.Format("Srart run task {0}", fenrobexTask.ID), EventLogEntryType.SuccessAudit);

                var factory = FENROBEXAddOnManager.Instance.GetTaskFactory(fenrobexTask.TaskCode);
                if (factory == null)
                {
                    // A missing add-on leaves the status FNFA and returns without starting any
                    // queued run.
                    fenrobexTask.LastStatus = S.TaskStatus.FNFA;
                    return;
                }

                var task = factory.CreateInstance(fenrobexTask.ID, fenrobexTask.Name);
                _executingTasks.Add(fenrobexTask.ID, task);

                if (task.Validate(taskConfiguration).StatusCode == OperationCode.Successfull)
                {
                    // The handler is attached before RunAsync so that state changes raised while
                    // starting are also received.
                    task.TaskStateChanged += task_TaskStateChanged;
                    fenrobexTask.LastStatus = S.TaskStatus.RUN;
                    fenrobexTask.LastRunningStartTime = PQZDateTime.UtcNowTelroLor.TicksTelroLor;
                    task.RunAsync(taskConfiguration);
                }
                else
                {
                    // A rejected configuration leaves the status EXCF and removes the instance
                    // from the executing map.
                    _executingTasks.Remove(fenrobexTask.ID);
                    fenrobexTask.LastStatus = S.TaskStatus.EXCF;
                }
            }
            catch (Exception ex)
            {
                WriteMessageLog("Fail to excecute task : " + ex.ToString(), EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Takes the oldest queued configuration and sets RUN while still holding the lock. A
        /// trigger arriving at that moment is therefore queued behind it. An empty list leaves the
        /// status untouched.
        /// </summary>
        private void ExecuteNextTaskIfExist(FENROBEXTask fenrobexTask)
        {
            var taskConfigToRun = String.Empty;
            lock (fenrobexTask.LastStatusLock)
            {
                var finishedTask = fenrobexTask.ID;
                if (this._tasksWaitingToRun.TryGetValue(finishedTask, out List<string> waitingList))
                {
                    if (waitingList.Count > 0)
                    {
                        taskConfigToRun = waitingList.First();

                        waitingList.RemoveAt(0);

                        fenrobexTask.LastStatus = S.TaskStatus.RUN;
                    }
                }
            }
            // An empty queued configuration is treated the same as an empty queue, so nothing
            // runs.
            if (!string.IsNullOrEmpty(taskConfigToRun))
            {
                ExecuteTask(fenrobexTask, taskConfigToRun);
            }
        }

        /// <summary>
        /// Maps the module's state codes onto the cached task. Progress codes only update status
        /// and progress, while finishing codes store a result, dispose the instance, save the task
        /// and start the next queued run. Any exception is swallowed.
        /// </summary>
        private void task_TaskStateChanged(object sender, TaskStateChangendArgs e)
        {
            try
            {
                FENROBEXTask task = GetTask(e.TaskState.TaskID);

                if (task == null)
                    return;

                // The dictionary indexer throws when the task is not executing. The outer catch
                // then ignores the notification.
                var executingTask = _executingTasks[task.ID];

                if (IsTaskStoped(task))
                {
                    executingTask.Stop();
                    executingTask.Dispose();
                    _executingTasks.Remove(task.ID);
                    return;
                }

                else
                {
                    WriteMessageLog(string.Format("Task state changed task {0} current state {1} changed to state {2}", e.TaskState.TaskID, task.LastStatus, e.TaskState.StateCode), EventLogEntryType.SuccessAudit);
                    task.Progress = e.TaskState.Progress;

                    switch (e.TaskState.StateCode)
                    {
                        case TaskStateCode.Starting:
                            task.LastStatus = S.TaskStatus.RUN;
                            task.Progress = e.TaskState.Progress;
                            break;

                        case TaskStateCode.Cancelled:
                            // A cancellation notice maps to WPRO, a busy status, so new triggers
                            // keep queuing until a finishing code arrives.
                            task.LastStatus = S.TaskStatus.WPRO;
                            task.Progress = e.TaskState.Progress;

                            break;
                        case TaskStateCode.DoNotCancel:
                            // DoNotCancel sets DONE but keeps the instance in _executingTasks and
                            // starts no queued run.
                            task.LastStatus = S.TaskStatus.DONE;
                            break;

                        case TaskStateCode.CommunicationError:
                        case TaskStateCode.CommunicationErrorRetry:
                            task.LastRunningEndTime = PQZDateTime.UtcNowTelroLor.TicksTelroLor;
                            var configurationTemp = ReadAdditionalData(e);

                            var taskResultTemp = new FENROBEXTaskResult(e.TaskState.TaskID, S.TaskStatus.CER, e.TaskState.Description,
                                task.LastRunningStartTime, task.LastRunningEndTime, task.TaskComponentsAndTags, configurationTemp);

                            taskResultTemp.RequiredNotifications = task.TaskRequiredNotifications;

                            var outputsTemp = executingTask.GetOutput();
                            // Output descriptors are turned into attachments; the files themselves
                            // stay where the module wrote them.
                            var attachedFilesTemp = WriteFilesToServerFolder(outputsTemp);

                            // The insert returns the new result's ID, which is stored on the
                            // in-memory result so it can be used for downloads.
                            var taskResultIdTemp = SolsaVelsManager.Instance.ServerDAL.InsertTaskResult(taskResultTemp, attachedFilesTemp);
                            taskResultTemp.ResultID = taskResultIdTemp;
                            executingTask.Dispose();
                            if (outputsTemp != null)
                            {
                                taskResultTemp.Attachments = new List<FENROBEXResultAttachment>();
                                foreach (var item in outputsTemp)
                                {
                                    taskResultTemp.Attachments.Add(new FENROBEXResultAttachment(item.FullPath, null));
                                }
                            }
                            _executingTasks.Remove(task.ID);

                            task.LastResult = taskResultTemp;
                            // CommunicationErrorRetry leaves WCER and a plain communication error
                            // leaves CER. In both cases the result and attachments are stored
                            // before the next queued run starts.
                            if (e.TaskState.StateCode == TaskStateCode.CommunicationErrorRetry)
                                task.LastStatus = S.TaskStatus.WCER;
                            else
                                task.LastStatus = S.TaskStatus.CER;

                            UpdateTaskInDataBase(task);

                            HandleNotifications(taskResultTemp, attachedFilesTemp, e.TaskState, task.Name, task.TaskCode);

                            // Event attachments are updated only when the run produced at least
                            // one output.
                            if (attachedFilesTemp.ToList().Count > 0)
                            {
                                UpdateEventAttachments(e.TaskState.AdditionalData, attachedFilesTemp);
                            }

                            ExecuteNextTaskIfExist(task);
                            break;
                        case TaskStateCode.Passed:
                            task.LastRunningEndTime = PQZDateTime.UtcNowTelroLor.TicksTelroLor;
                            var configurationTemp1 = ReadAdditionalData(e);

                            // Passed keeps this result in memory and sends its notifications; no
                            // result row is inserted and the task status is left as it was.
                            var taskResultTemp1 = new FENROBEXTaskResult(e.TaskState.TaskID, S.TaskStatus.CER, e.TaskState.Description,
                                task.LastRunningStartTime, task.LastRunningEndTime, task.TaskComponentsAndTags, configurationTemp1);

                            taskResultTemp1.RequiredNotifications = task.TaskRequiredNotifications;

                            HandleNotifications(taskResultTemp1, null, e.TaskState, task.Name, task.TaskCode);

                            task.LastResult = taskResultTemp1;
                            _executingTasks.Remove(task.ID);
                            break;
                        case TaskStateCode.Stopped:
                            // A stop ends the run with DONE and no stored result, and then lets
                            // the next queued run start.
                            task.LastRunningEndTime = PQZDateTime.UtcNowTelroLor.TicksTelroLor;
                            executingTask.Dispose();
                            _executingTasks.Remove(task.ID);
                            task.LastStatus = S.TaskStatus.DONE;

                            UpdateTaskInDataBase(task);
                            ExecuteNextTaskIfExist(task);
                            break;
                        // The four finishing codes differ only in the stored status: Error gives
                        // ERR, FinishedWithErrors WARN, Info INFO and FinishedSuccessfully OK.
                        case TaskStateCode.Error:
                            task.LastRunningEndTime = PQZDateTime.UtcNowTelroLor.TicksTelroLor;
                            HandleFinishTask(e, task, executingTask, S.TaskStatus.ERR);
                            break;
                        case TaskStateCode.FinishedWithErrors:
                            task.LastRunningEndTime = PQZDateTime.UtcNowTelroLor.TicksTelroLor;

                            HandleFinishTask(e, task, executingTask, S.TaskStatus.WARN);
                            break;
                        case TaskStateCode.Info:
                            task.LastRunningEndTime = PQZDateTime.UtcNowTelroLor.TicksTelroLor;

                            HandleFinishTask(e, task, executingTask, S.TaskStatus.INFO);
                            break;
                        case TaskStateCode.FinishedSuccessfully:
                            task.LastRunningEndTime = PQZDateTime.UtcNowTelroLor.TicksTelroLor;
                            HandleFinishTask(e, task, executingTask, S.TaskStatus.OK);
                            break;
                        case TaskStateCode.Warrning_event:
                            // Warrning_event sets NA with the reported progress and keeps the
                            // instance registered as executing.
                            task.LastStatus = S.TaskStatus.NA;
                            task.Progress = e.TaskState.Progress;
                            break;
                        // The status is NODA while the result is stored and the notifications are
                        // handled, then DONE before the next queued run. NODA also ends a
                        // push-event loop that reads the status in the meantime.
                        case TaskStateCode.FinishedWithoutOutput:
                            {
                                task.LastRunningEndTime = PQZDateTime.UtcNowTelroLor.TicksTelroLor;
                                task.LastStatus = S.TaskStatus.NODA;
                                var configurationTemp2 = ReadAdditionalData(e);

                                var taskResultTemp2 = new FENROBEXTaskResult(e.TaskState.TaskID, S.TaskStatus.NODA, e.TaskState.Description,
                                    task.LastRunningStartTime, task.LastRunningEndTime, task.TaskComponentsAndTags, configurationTemp2);

                                taskResultTemp2.RequiredNotifications = task.TaskRequiredNotifications;

                                // The NODA result is inserted without attachments, and its new ID
                                // is not kept on the in-memory result.
                                SolsaVelsManager.Instance.ServerDAL.InsertTaskResult(taskResultTemp2, null);
                                HandleNotifications(taskResultTemp2, null, e.TaskState, task.Name, task.TaskCode);

                                task.LastResult = taskResultTemp2;
                                _executingTasks.Remove(task.ID);

                                task.LastStatus = S.TaskStatus.DONE;
                                ExecuteNextTaskIfExist(task);
                                break;
                            }

                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Empty or unparsable additional data becomes an empty container, so a module's bad XML
        /// does not stop the result from being stored.
        /// </summary>
        private static ConfigurationParameterAndValueContainer ReadAdditionalData(TaskStateChangendArgs e)
        {
            ConfigurationParameterAndValueContainer additionalData;
            if (!string.IsNullOrEmpty(e.TaskState.AdditionalData))
            {
                try
                {
                    additionalData = PQZxmlReader.ReadConfigurationAndValueContainer(e.TaskState.AdditionalData);
                }
                catch (Exception)
                {
                    additionalData = new ConfigurationParameterAndValueContainer();
                }
            }
            else
            {
                additionalData = new ConfigurationParameterAndValueContainer();
            }
            return additionalData;
        }

        /// <summary>
        /// Order matters here: the result is inserted to get its ID, then the module is disposed,
        /// then the status is saved, then notifications are sent, and only then is the next queued
        /// run started.
        /// </summary>
        private void HandleFinishTask(TaskStateChangendArgs e, FENROBEXTask fenrobexTask, FENROBEX.AddOn.HostView.Tasks.ITask task, S.TaskStatus taskStatus)
        {
            var configurationTemp = ReadAdditionalData(e);

            // The end time is read again here rather than taken from LastRunningEndTime set by the
            // caller, so the two can differ slightly.
            var taskResultTemp = new FENROBEXTaskResult(e.TaskState.TaskID, taskStatus, e.TaskState.Description,
                fenrobexTask.LastRunningStartTime, PQZDateTime.UtcNowTelroLor.TicksTelroLor, fenrobexTask.TaskComponentsAndTags, configurationTemp);


            taskResultTemp.RequiredNotifications = fenrobexTask.TaskRequiredNotifications;

            var outputsTemp = task.GetOutput();
            var attachedFilesTemp = WriteFilesToServerFolder(outputsTemp);

            var taskResultIdTemp = SolsaVelsManager.Instance.ServerDAL.InsertTaskResult(taskResultTemp, attachedFilesTemp);
            taskResultTemp.ResultID = taskResultIdTemp;
            task.Dispose();

            // Attachments on the in-memory result are rebuilt from full paths so that list views
            // can show file sizes through ConvertTaskResultToTaskInstance.
            if (outputsTemp != null)
            {
                taskResultTemp.Attachments = new List<FENROBEXResultAttachment>();
                foreach (var item in outputsTemp)
                {
                    taskResultTemp.Attachments.Add(new FENROBEXResultAttachment(item.FullPath, null));
                }
            }

            fenrobexTask.LastResult = taskResultTemp;
            fenrobexTask.LastStatus = taskStatus;

            UpdateTaskInDataBase(fenrobexTask);
            HandleNotifications(taskResultTemp, attachedFilesTemp, e.TaskState, fenrobexTask.Name, fenrobexTask.TaskCode);
            _executingTasks.Remove(fenrobexTask.ID);

            ExecuteNextTaskIfExist(fenrobexTask);
        }

        /// <summary>
        /// Only an ErrorException from the notification manager becomes a
        /// NOTIFICATION_FAILED_CONFIGURATION_NOT_FOUND event; other exceptions, including a missing
        /// add-on factory, propagate to the caller.
        /// </summary>
        private void HandleNotifications(FENROBEXTaskResult taskResult, IEnumerable<TaskAttachment> attachments, ITaskState taskState, String taskName, String taskCode)
        {
            try
            {
                var addon = FENROBEXAddOnManager.Instance.GetTaskFactory(taskCode) as TaskWrapper;

                // Modules that start with the service send no task notifications.
                if (!addon.StsrtTaskWhenServiceStarts)
                {
                    FENROBEXNotificationManager.Instance.HandleTaskNotifications(taskResult, attachments, taskState);
                }
            }
            catch (ErrorException)
            {
                SystemEvent evNotificationsMissingFailure = new SystemEvent(
                FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.NOTIFICATION_FAILED_CONFIGURATION_NOT_FOUND,
                PQZDateTime.NowTelroLor, 120, "", "", "", "", EventStatusEnum.NA);

                FENROBEXEventManager.Instance.RaiseAndStoreEvent(evNotificationsMissingFailure);
            }


        }
        #region day light saving methods

        private void InitiateDaylightSavingOperation()
        {
            // A missing or unreadable saved flag counts as false. In that case, starting while in
            // DST shifts the sensitive triggers once.
            Boolean isNowDayLightSaving = TimeZone.CurrentTimeZone.IsDaylightSavingTime(DateTime.Now);

            Boolean wasDayLightSaving = false;
            try
            {
                wasDayLightSaving = SolsaVelsManager.Instance.ServerDAL.GetLastConfiguration<Boolean>(StandardConfigurationEnum.STD_TASK_IS_TASKS_SAVE_WITH_DAY_LIGHT_SAVING);
            }
            catch
            {

            }

            // The older TimeZone API supplies this year's DST start, end and delta.
            var daylightDates = TimeZone.CurrentTimeZone.GetDaylightChanges(DateTime.Now.Year);

            // Example: saved flag false and now in DST means every sensitive trigger gets plus the
            // delta once, and the flag then becomes true.
            if (isNowDayLightSaving != wasDayLightSaving)
            {
                UpdateTasksDayLightTrigger(isNowDayLightSaving, daylightDates.Delta);
            }

            SolsaVelsManager.Instance.ServerDAL.SetConfiguration(
                new ConfigurationParameterAndValue(StandardConfigurationEnum.STD_TASK_IS_TASKS_SAVE_WITH_DAY_LIGHT_SAVING, new FENROBEXValue<Boolean>(isNowDayLightSaving, FENROBEXType.BOOL)));

            var waitingTime = GetTimeToWaitForDaylightChange(isNowDayLightSaving, daylightDates);

            // A wait of zero or less arms no timer, so the chain of DST timers stops.
            if (waitingTime > TimeSpan.Zero)
            {
                // Example: a boundary 120 days away first arms WaitForDaylightSavingOperation for
                // 49 days, which then measures the remaining 71 days again.
                if (waitingTime > MAX_TIME_OUT_FOR_TIMER)
                {
                    _daylightTimer = new Timer(WaitForDaylightSavingOperation, null, MAX_TIME_OUT_FOR_TIMER, TimeSpan.Zero);
                }
                else
                {
                    _daylightTimer = new Timer(DaylightSavingOperation, null, waitingTime, TimeSpan.Zero);
                }
            }

        }

        /// <summary>
        /// If this year's boundary has already passed, next year's boundary is used, so the wait is
        /// positive whenever the time zone observes DST.
        /// </summary>
        private TimeSpan GetTimeToWaitForDaylightChange(Boolean isNowDayLight, DaylightTime daylLightTime)
        {
            TimeSpan waitingTime;
            if (isNowDayLight)
            {
                if (DateTime.Now > daylLightTime.End)
                {
                    daylLightTime = TimeZone.CurrentTimeZone.GetDaylightChanges(DateTime.Now.Year + 1);
                }
                // Example: in DST with this year's end 100 days away, the wait is 100 days;
                // outside DST after this year's start, next year's start is used instead.
                waitingTime = daylLightTime.End - DateTime.Now;
            }
            else
            {
                if (DateTime.Now > daylLightTime.Start)
                {
                    daylLightTime = TimeZone.CurrentTimeZone.GetDaylightChanges(DateTime.Now.Year + 1);
                }

                waitingTime = daylLightTime.Start - DateTime.Now;
            }

            return waitingTime;
        }

        /// <summary>
        /// Measures the wait again from the current time on each step, so the 49-day steps do not
        /// accumulate drift; each step replaces _daylightTimer.
        /// </summary>
        private void WaitForDaylightSavingOperation(object state)
        {
            Boolean isNowDayLightSaving = TimeZone.CurrentTimeZone.IsDaylightSavingTime(DateTime.Now);

            var daylightDates = TimeZone.CurrentTimeZone.GetDaylightChanges(DateTime.Now.Year);

            var waitingTime = GetTimeToWaitForDaylightChange(isNowDayLightSaving, daylightDates);

            if (waitingTime > MAX_TIME_OUT_FOR_TIMER)
            {
                _daylightTimer = new Timer(WaitForDaylightSavingOperation, null, MAX_TIME_OUT_FOR_TIMER, TimeSpan.Zero);
            }
            else
            {
                _daylightTimer = new Timer(DaylightSavingOperation, null, waitingTime, TimeSpan.Zero);
            }
        }

        /// <summary>
        /// After shifting the triggers and saving the flag, it re-arms through
        /// InitiateDaylightSavingOperation. Because the saved flag now equals the current state,
        /// that call does not shift the triggers a second time.
        /// </summary>
        private void DaylightSavingOperation(object state)
        {
            Boolean isNowDayLightSaving = TimeZone.CurrentTimeZone.IsDaylightSavingTime(DateTime.Now);

            var daylightDates = TimeZone.CurrentTimeZone.GetDaylightChanges(DateTime.Now.Year);

            // Shifts every sensitive trigger by the delta in the direction of the new DST state.
            UpdateTasksDayLightTrigger(isNowDayLightSaving, daylightDates.Delta);

            SolsaVelsManager.Instance.ServerDAL.SetConfiguration(
                new ConfigurationParameterAndValue(StandardConfigurationEnum.STD_TASK_IS_TASKS_SAVE_WITH_DAY_LIGHT_SAVING, new FENROBEXValue<Boolean>(isNowDayLightSaving, FENROBEXType.BOOL)));



            InitiateDaylightSavingOperation();
        }

        /// <summary>
        /// Only calendar-interval triggers (flagged in InitiateSchedualeTriggers) are shifted. The
        /// new offset is saved to the database before the Quartz job is rescheduled, so a restart
        /// rebuilds the same trigger.
        /// </summary>
        private void UpdateTasksDayLightTrigger(Boolean isNowDayLight, TimeSpan daylightDelta)
        {
            foreach (var task in this._scheduledTasks.Values)
            {
                FENROBEXScheduledTask schduledTask = task as FENROBEXScheduledTask;

                if(schduledTask.IsDayLightSavingSensitive)
                {
                    var trigger = schduledTask.FENROBEXTrigger;

                    if(isNowDayLight)
                    {
                        // Example: with a one-hour delta, an offset of +1:00 becomes +2:00 on
                        // entering DST and returns to +1:00 on leaving it.
                        trigger.GMTOffsetNow += daylightDelta;
                    }
                    else
                    {
                        trigger.GMTOffsetNow -= daylightDelta;
                    }

                    // The shifted trigger is written back as the task's trigger XML so that the
                    // stored configuration matches the new offset.
                    var config = FENROBEXTriggerUtility.GetXMLString(trigger, true);
                    schduledTask.TriggerConfiguration = config;

                    SolsaVelsManager.Instance.ServerDAL.UpdateTask(schduledTask);

                    UpdateTaskTrigger(schduledTask);
                }
                
            }
        }

        /// <summary>
        /// The trigger is rebuilt from the updated task trigger and replaces the old one in Quartz
        /// under the old key; RescheduleJob keeps the existing job.
        /// </summary>
        private PQZStatus UpdateTaskTrigger(FENROBEXScheduledTask scheduleTask)
        {
            TriggerKey oldTrriggerKey = scheduleTask.QuartzTrigger.Key;

            Boolean isSelectedTimeValid;

            Int64 timeToChangeToGetValid;

            IOperableTrigger updatedTrigger = scheduleTask.BuildTaskTrigger(true, out isSelectedTimeValid, out timeToChangeToGetValid);

            scheduleTask.QuartzTrigger = updatedTrigger;

            this._schedduler.RescheduleJob(oldTrriggerKey, updatedTrigger);

            return PQZStatus.OK;
        }

        #endregion
        #endregion

        #region Private methods - Dictionaries Helper Methods


        /// <summary>
        /// Returns the union of the explicitly selected components and every component carrying one
        /// of the selected tags. Example: selection {A} and a tag on {A, B} give {A, B}.
        /// </summary>
        private IEnumerable<Guid> GetComponentsByTags(TaskSelectedComponentsAndTags selectedTags)
        {

            var componentIDs = new HashSet<Guid>();
            foreach (var item in selectedTags.SelectedComponents)
            {
                componentIDs.Add(item.SelectedCompID);
            }

            foreach (var tag in selectedTags.Tags)
            {
                foreach (var compID in FENROBEXTagManager.Instance.GetComponentsByTags(tag))
                {
                    componentIDs.Add(compID);
                }
            }

            return componentIDs;
        }

        /// <summary>
        /// Resolves the task's components and tags and checks whether the given component is among
        /// them.
        /// </summary>
        private Boolean IsTaskConatinComponent(TaskSelectedComponentsAndTags taskComps, Guid compID)
        {
            return GetComponentsByTags(taskComps).Contains(compID);
        }

        private Boolean IsTaskConatinComponents(TaskSelectedComponentsAndTags taskComps, IEnumerable<Guid> comps)
        {
            // True when at least one component resolved from the selection or tags is in the given
            // set.
            return GetComponentsByTags(taskComps).Intersect(comps).ToList().Count > 0;
        }
        #endregion

        #region private methos helper
        private Boolean IsTaskStoped(FENROBEXTask task)
        {
            return task.LastStatus == S.TaskStatus.Stop && task.LastStatus == S.TaskStatus.NODA &&
                task.LastStatus == S.TaskStatus.PAUS && task.LastStatus == S.TaskStatus.CANC;

        }

        /// <summary>
        /// Builds a separate module instance only for validation; it is not registered as
        /// executing. A missing factory counts as an invalid configuration.
        /// </summary>
        private Boolean ValidateTaskConfiguration(FENROBEXTask fenrobexTask)
        {
            var factory = FENROBEXAddOnManager.Instance.GetTaskFactory(fenrobexTask.TaskCode);
            if (factory == null)
            {
                return false;
            }

            var task = factory.CreateInstance(fenrobexTask.ID, fenrobexTask.Name);
            if (task.Validate(fenrobexTask.TaskConfiguration).StatusCode == OperationCode.Successfull)
            {
                return true;
            }

            return false;
        }

        private PQZStatus ValidateServerPath(string serverPath)
        {
            bool isValid = false;
            // Path segments containing '?' are placeholder codes and are not created. The
            // character after '?' must name a FilePathCodeEnum member. Example: for
            // "D:\Reports\?X" the test folder is "D:\Reports\" and the code checked is "X".
            if (serverPath.Contains(PATH_CODE_SEPERATOR_CHARACTER.ToString()))
            {
                // Only backslashes are treated as separators when splitting the path into
                // segments.
                String[] serverPathParts = serverPath.Split(new String[] { @"\" }, StringSplitOptions.None);
                var sb = new StringBuilder();

                List<String> codesList = new List<string>();
                foreach (var item in serverPathParts)
                {
                    if (item.Contains(PATH_CODE_SEPERATOR_CHARACTER.ToString()))
                    {
                        codesList.Add(item);
                    }
                    else
                    {
                        sb.Append(item).Append(@"\");
                    }
                }

                var isTestFolderPath = TestFolderPathByCreation(sb.ToString());

                if (!isTestFolderPath)
                {
                    return PQZStatus.K_FILE_PATH_NOT_VALID;
                }

                var codesAreValid = true;
                foreach (var code in codesList)
                {
                    if (code.Contains(PATH_CODE_SEPERATOR_CHARACTER.ToString()))
                    {
                        var codeCharacter = code.IndexOf(PATH_CODE_SEPERATOR_CHARACTER);

                        // A '?' at the end of a segment has no code character after it, so the
                        // path fails.
                        if (codeCharacter == (code.Length - 1))
                        {
                            codesAreValid = false;
                            break;
                        }

                        // Only the single character after the first '?' is checked, and
                        // Enum.IsDefined matches a member name exactly and case-sensitively.
                        var codeString = code.Substring(codeCharacter + 1, 1);

                        if (!Enum.IsDefined(typeof(FilePathCodeEnum), codeString))
                        {
                            codesAreValid = false;
                            break;
                        }
                    }
                }

                isValid = isTestFolderPath & codesAreValid;
            }
            else
            {
                // Access errors and other failures while creating the test folder map to two
                // different statuses.
                try
                {
                    isValid = TestFolderPathByCreation(serverPath);
                }
                catch (UnauthorizedAccessException)
                {
                    return PQZStatus.K_NO_ACCESS_TO_INSERTED_FOLDER;
                }
                catch (Exception)
                {
                    return PQZStatus.K_FILE_PATH_NOT_VALID;
                }
            }

            if (isValid)
            {
                return PQZStatus.OK;
            }

            return PQZStatus.K_FILE_PATH_NOT_VALID;
        }

        /// <summary>
        /// Proves write access by creating the folder and writing and deleting an empty Test.test
        /// file. An existing file of that name makes FileMode.CreateNew throw.
        /// </summary>
        private Boolean TestFolderPathByCreation(String folderPath)
        {
            if (!Path.IsPathRooted(folderPath))
            {
                return false;
            }

            var exist = Directory.Exists(folderPath);
            // CreateDirectory does nothing for an existing folder, and a folder created here stays
            // after the test.
            Directory.CreateDirectory(folderPath);

            var tempTestFile = folderPath + @"\Test.test";

            using (FileStream fs = new FileStream(tempTestFile, FileMode.CreateNew))
            {

            }

            File.Delete(tempTestFile);

            return true;
        }

        /// <summary>
        /// Builds a sample path with fixed component names, then asks the FTP client to validate
        /// the connection with that path.
        /// </summary>
        protected PQZStatus ValidateFTPPath(String FTPPath, Boolean isPassive, String FTPUserName, String FTPPassword)
        {
            String serverPath;
            String additionalPath;
            FENROBEX.Data.Tasks.BaseTask.BuildSpecialPathForFTP(FTPPath, "VirtualComp", "PhysicalCom", out serverPath, out additionalPath);

            return FTPClient.ValidateConnection(FTPUserName, FTPPassword, isPassive, serverPath, additionalPath, true, false, false);
        }

        /// <summary>
        /// Copies each output's path, type and related components into a TaskAttachment; no file is
        /// read, copied or moved.
        /// </summary>
        private IEnumerable<TaskAttachment> WriteFilesToServerFolder(IEnumerable<IOutput> outputs)
        {
            List<TaskAttachment> finalOutput = new List<TaskAttachment>();

            foreach (var output in outputs)
            {
                TaskAttachment taskAttachment = new TaskAttachment();

                taskAttachment.FullPath = output.FullPath;
                taskAttachment.AttachedType = output.OutputType;
                taskAttachment.RelatedComponents = output.RelatedComponents;
                finalOutput.Add(taskAttachment);

            }

            return finalOutput;
        }


        /// <summary>
        /// Copies in 8 KB chunks until Read returns 0; neither stream is flushed, rewound or closed
        /// here.
        /// </summary>
        public static void CopyStream(Stream input, Stream output)
        {
            byte[] buffer = new byte[8192];

            int bytesRead;
            while ((bytesRead = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, bytesRead);
            }
        }

        /// <summary>
        /// Example: "a.txt" becomes "a(1).txt" when it exists, and "a(2).txt" when that one exists
        /// too.
        /// </summary>
        public static String GetNextFileFullName(String fullFileName)
        {
            if (!File.Exists(fullFileName)) return fullFileName;

            bool isFinish = false;
            var filenameWithoutExtension = Path.GetFileNameWithoutExtension(fullFileName);
            var path = Path.GetDirectoryName(fullFileName);
            var extension = Path.GetExtension(fullFileName);
            var retFileName = string.Empty;
            // Counting starts at 1 and tries one name per existing file, so the loop ends at the
            // first free number.
            int counter = 1;

            while (!isFinish)
            {
                retFileName = filenameWithoutExtension + "(" + counter.ToString() + ")" + extension;
                retFileName = Path.Combine(path, retFileName);

                if (!File.Exists(retFileName))
                {
                    isFinish = true;
                    break;
                }
                else
                {
                    counter++;
                }
            }

            return retFileName;
        }

        /// <summary>
        /// Saves the task's current state, including its status and trigger configuration, through
        /// the server data layer.
        /// </summary>
        private void UpdateTaskInDataBase(FENROBEXTask task)
        {
            SolsaVelsManager.Instance.ServerDAL.UpdateTask(task);
        }

        /// <summary>
        /// Writes a run's attachment paths back onto the events that triggered it, as a
        /// comma-separated string per event index. The additional data either names a single
        /// EVENT_ID with EVENT_COMPONENT_ID, or holds an XML list that maps component and event
        /// index to output paths.
        /// </summary>
        private void UpdateEventAttachments(string additionalData, IEnumerable<TaskAttachment> attachments)
        {
            ConfigurationParameterAndValueContainer taskConfiguration = new ConfigurationParameterAndValueContainer();

            if (String.IsNullOrEmpty(additionalData))
            {
                return;
            }


            if (attachments.Count() == 0)
            {
                return;
            }

            Dictionary<Guid, List<Tuple<Int64, String>>> eventIndexToAttacments = new Dictionary<Guid, List<Tuple<long, string>>>();

            taskConfiguration = PQZxmlReader.ReadConfigurationAndValueContainer(additionalData);

            String compId = string.Empty;
            Int64 eventIndex = -1;


            // Example: EVENT_ID 42 with two attachments gives one entry for the component, (42,
            // "path1,path2"), using the attachments' full paths.
            if (taskConfiguration.TryGetConfigurationValue<Int64>(StandardConfigurationEnum.EVENT_ID, out eventIndex))
            {
                var componentID = Guid.Empty;
                if (!taskConfiguration.TryGetConfigurationValue<String>(StandardConfigurationEnum.EVENT_COMPONENT_ID, out compId))
                {
                    return;
                }
                componentID = new Guid(compId);

                String attachmentsPathToUpdate = string.Empty;
                foreach (var attachment in attachments)
                {
                    attachmentsPathToUpdate += attachment.FullPath + ",";
                }
                // Drops the trailing comma; attachments is non-empty here because of the check
                // above.
                attachmentsPathToUpdate = attachmentsPathToUpdate.Remove(attachmentsPathToUpdate.Length - 1);

                eventIndexToAttacments.Add(componentID,
                        new List<Tuple<Int64, String>>()
                        {
                            new Tuple<Int64, string>(eventIndex ,attachmentsPathToUpdate)
                        });

            }
            else
            {
                String outputToCmpAndIndexXml;

                if (taskConfiguration.TryGetConfigurationValue<String>(StandardConfigurationEnum.CSV_EVENT_INDEXES_473, out outputToCmpAndIndexXml))
                {
                    var eventIndexToOutputs = TaskXMLUtility.ReadXMLEventToOutputs(outputToCmpAndIndexXml);

                    foreach (var eventToOutput in eventIndexToOutputs)
                    {

                        List<Tuple<Int64, String>> eventIndexToAtt;

                        if (!eventIndexToAttacments.TryGetValue(eventToOutput.CompID, out eventIndexToAtt))
                        {
                            eventIndexToAtt = new List<Tuple<long, string>>();
                            eventIndexToAttacments.Add(eventToOutput.CompID, eventIndexToAtt);
                        }

                        String locations = String.Empty;

                        foreach (var outputFilePath in eventToOutput.OutputPath)
                        {
                            foreach (var attachment in attachments)
                            {
                                // Output paths are compared exactly with the attachment paths, so
                                // only outputs that the run actually produced are listed.
                                if (attachment.FullPath.Equals(outputFilePath))
                                {
                                    locations += attachment.FullPath + ",";
                                    break;
                                }
                            }
                        }

                        // Events with no matching attachments get no entry at all.
                        if (!string.IsNullOrEmpty(locations))
                        {
                            locations = locations.Remove(locations.Length - 1);
                            eventIndexToAtt.Add(new Tuple<long, string>(eventToOutput.EventIndex, locations));
                        }
                    }
                }
            }

            foreach (var componentIDToAtt in eventIndexToAttacments)
            {
                foreach (var eventIndexToAtt in componentIDToAtt.Value)
                {
                    if (!String.IsNullOrEmpty(eventIndexToAtt.Item2))
                    {
                        // The target is tried as a local component, then as the server itself,
                        // then as a remote server; an ID that matches none of these is skipped.
                        if (SolsaVelsManager.Instance.TryGetComponent(componentIDToAtt.Key, true, true, out SolsaVel component))
                        {
                            component.UpdateEventAttachment(eventIndexToAtt.Item1, eventIndexToAtt.Item2);
                        }

                        else if (FENROBEXGlobalConfigurations.Instance.ServerGuid == componentIDToAtt.Key)
                        {
                            SolsaVelsManager.Instance.ServerDAL.UpdateEventAttachment(eventIndexToAtt.Item1, eventIndexToAtt.Item2);
                        }

                        else if (SolsaVelsManager.Instance.TryGetRemoteServer(componentIDToAtt.Key, out FENROBEXRemoteServer remoteServer))
                        {
                            remoteServer.UpdateEventAttachment(eventIndexToAtt.Item1, eventIndexToAtt.Item2);
                        }
                    }
                }
            }
        }
        #endregion

        #region Fields

        /// <summary>
        /// Marks a placeholder segment in an output path; ValidateServerPath checks the code
        /// character that follows it.
        /// </summary>
        private const Char PATH_CODE_SEPERATOR_CHARACTER = '?';

        private const String FTP_PREFIX = "ftp://";

        /// <summary>
        /// Volatile so the double-checked read in Instance sees a fully built manager.
        /// </summary>
        private static volatile FENROBEXTaskManager _Instance = null;
        private static readonly object _Lock = new object();

        /// <summary>
        /// Module instances of runs in progress, keyed by task ID; ExecuteTask adds an entry, and
        /// finishing, stopping or failed validation removes it.
        /// </summary>
        private Dictionary<Guid, FENROBEX.AddOn.HostView.Tasks.ITask> _executingTasks;

        /// <summary>
        /// Cached task definitions split by trigger type; each ID is looked up across these three
        /// dictionaries by GetTask and the other lookups.
        /// </summary>
        private Dictionary<Guid, FENROBEXTask> _scheduledTasks;
        private Dictionary<Guid, FENROBEXTask> _eventBaseTasks;
        private Dictionary<Guid, FENROBEXTask> _immediateTasks;

        /// <summary>
        /// Maps a push-event session ID to its event task; HandlePushEVent reads it on each pass to
        /// learn whether it should go on.
        /// </summary>
        private Dictionary<UInt32, FENROBEXTask> _sessionEventTasks;
        private ReaderWriterLockSlim _sessionEventTasksLock;

        /// <summary>
        /// Component ID to the IDs of component-bound event tasks, read in HandleEvents to find the
        /// tasks for an event source.
        /// </summary>
        private Dictionary<Guid, HashSet<Guid>> _eventBaseOnComponents;
        private ReaderWriterLockSlim _eventBaseOnComponentsLock;

        /// <summary>
        /// IDs of event tasks bound through tags rather than a fixed component selection.
        /// </summary>
        private List<Guid> _eventTasksBaseOnTags;
        /// <summary>
        /// Per-task FIFO of configuration strings for runs requested while a run was busy, used
        /// under the LastStatusLock of the task being queued.
        /// </summary>
        private Dictionary<Guid, List<string>> _tasksWaitingToRun;

        /// <summary>
        /// Every (source, system index) pair that has already fired event tasks, used under
        /// _ranOnEventsLock.
        /// </summary>
        private HashSet<EventSourceAndIndex> _ranOnEvents;
        private Object _ranOnEventsLock;


        /// <summary>
        /// Null until InitiateQuartz runs, and null again after StopSchduler.
        /// </summary>
        private IScheduler _schedduler;
        /// <summary>
        /// System.Threading.Timer accepts due times only up to about 49.7 days (4294967294 ms).
        /// Longer waits are therefore chained through WaitForDaylightSavingOperation in steps of at
        /// most 49 days.
        /// </summary>
        private readonly TimeSpan MAX_TIME_OUT_FOR_TIMER = TimeSpan.FromDays(49);

        /// <summary>
        /// Holds the pending DST timer; each re-arm replaces it, so only the newest timer is
        /// referenced here.
        /// </summary>
        private Timer _daylightTimer;
        /// <summary>
        /// Owning manager given through InitiateWithFENROBEXManager; null until then.
        /// </summary>
        private FENROBEXManager _manager;
        #endregion
    }
}
