namespace FENROBEX.Server.Common.Tasks
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using FENROBEX.Data.Tasks.Enums;

    /// <summary>
    /// FENROBEXImmediateTask
    /// </summary>
    public class FENROBEXImmediateTask : FENROBEXTask
    {
        /// <summary>
        /// The FENROBEX trigger
        /// </summary>
        private FENROBEX.Data.Triggers.Immediate.FENROBEXImmediateTrigger _fenrobexTrigger;

        /// <summary>
        /// Gets the quartz trigger.
        /// </summary>
        /// <value>
        /// The quartz trigger.
        /// </value>
        public Quartz.Spi.IOperableTrigger QuartzTrigger { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether [do run now].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [do run now]; otherwise, <c>false</c>.
        /// </value>
        public bool DoRunNow { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FENROBEXImmediateTask" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="id">The identifier.</param>
        /// <param name="taskType">Type of the task.</param>
        /// <param name="taskCode">The task code.</param>
        /// <param name="taskVersion">The task version.</param>
        /// <param name="taskConfiguration">The task configuration.</param>
        /// <param name="triggerConfiguration">The trigger configuration.</param>
        /// <param name="componentsAndTags">The components and tags.</param>
        /// <param name="taskNotifications">The task notifications.</param>
        public FENROBEXImmediateTask(string name, Guid id, string taskType, string taskCode, Version taskVersion, string taskConfiguration,
                        string triggerConfiguration, FENROBEX.Data.Tasks.TaskSelectedComponentsAndTags componentsAndTags, FENROBEX.Data.Tasks.TaskRequiredNotifications taskNotifications, bool isInnerTask)
            : base(name, id, taskType, taskCode, taskVersion, taskConfiguration, TaskTriggerType.Immediate, triggerConfiguration, componentsAndTags, taskNotifications, isInnerTask)
        {
            // The trigger is built during construction, so invalid trigger XML makes the
            // constructor throw.
            this.BuildTaskTrigger(triggerConfiguration);
        }

        /// <summary>
        /// Builds the task trigger.
        /// </summary>
        /// <param name="triggerCongiurations">The trigger congiurations.</param>
        private void BuildTaskTrigger(string triggerCongiurations)
        {
            // The cast fails when the XML describes a different trigger kind, and a null parse
            // result fails at the RunNow check.
            this._fenrobexTrigger =
                (FENROBEX.Data.Triggers.Immediate.FENROBEXImmediateTrigger)FENROBEX.Data.Triggers.FENROBEXTriggerUtility.ParseXMLString(triggerCongiurations);

            if (this._fenrobexTrigger.RunNow)
            {
                this.DoRunNow = true;

                // A null start time lets Quartz fire the trigger as soon as it is scheduled. The
                // trigger name is the task ID.
                this.QuartzTrigger = new Quartz.Impl.Triggers.SimpleTriggerImpl(
                    this.ID.ToString(),
                    (string)null);
            }
            else
            {
                this.DoRunNow = false;
                // The stored running time goes through PQZDateTime to get ticks, and the resulting
                // DateTime has an unspecified kind.
                DateTime date = new DateTime(new TelroLor.PQZDateTime(this._fenrobexTrigger.RunningTime).TicksDateTimeFormat);
                this.QuartzTrigger = new Quartz.Impl.Triggers.SimpleTriggerImpl(
                    this.ID.ToString(),
                    date);
            }
        }
    }


    /// <summary>
    /// FENROBEXEventBaseTask
    /// </summary>
    public class FENROBEXEventBaseTask : FENROBEXTask
    {
        /// <summary>
        /// The triggerd components
        /// </summary>
        private HashSet<Guid> _triggerdComponents;

        /// <summary>
        /// The triggerd events class
        /// </summary>
        private HashSet<FENROBEX.Data.Events.Enums.EventClass> _triggerdEventsClass;

        /// <summary>
        /// The triggerd custom events
        /// </summary>
        private HashSet<Tuple<FENROBEX.Data.Events.Enums.EventClass, uint>> _triggerdCustomEvents;

        /// <summary>
        /// The is selected components
        /// </summary>
        private bool _isSelectedComponents;

        /// <summary>
        /// Gets or sets the session identifier.apex only.
        /// </summary>
        /// <value>
        /// The session identifier.
        /// </value>
        public uint SessionID { get; set; }

        /// <summary>
        /// Gets or sets the filters.
        /// </summary>
        /// <value>
        /// The filters.
        /// </value>
        public FENROBEX.Data.Events.Filters.FiltersGroupContainer FiltersGroupContainer { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FENROBEXEventBaseTask" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="id">The identifier.</param>
        /// <param name="taskType">Type of the task.</param>
        /// <param name="taskCode">The task code.</param>
        /// <param name="taskVersion">The task version.</param>
        /// <param name="taskConfiguration">The task configuration.</param>
        /// <param name="triggerConfiguration">The trigger configuration.</param>
        /// <param name="componentsAndTags">The components and tags.</param>
        /// <param name="taskNotifications">The task notifications.</param>
        /// <param name="isInnerTask">if set to <c>true</c> [is inner task].</param>
        public FENROBEXEventBaseTask(string name, Guid id, string taskType, string taskCode, Version taskVersion, string taskConfiguration, 
                                    string triggerConfiguration, FENROBEX.Data.Tasks.TaskSelectedComponentsAndTags componentsAndTags,
                                                        FENROBEX.Data.Tasks.TaskRequiredNotifications taskNotifications, bool isInnerTask)
            : base(name, id, taskType, taskCode, taskVersion, taskConfiguration, TaskTriggerType.EventBase, triggerConfiguration, componentsAndTags, taskNotifications, isInnerTask)
        {
            // The sets must exist before BuildTrigger and BuildComponents fill them in.
            this._triggerdComponents = new HashSet<Guid>();
            this._triggerdEventsClass = new HashSet<FENROBEX.Data.Events.Enums.EventClass>();
            this._triggerdCustomEvents = new HashSet<Tuple<FENROBEX.Data.Events.Enums.EventClass, uint>>();
            this._isSelectedComponents = false;

            this.BuildTrigger();
            this.BuildComponents();
        }

        /// <summary>
        /// Gets a value indicating whether this instance is selected components.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is selected components; otherwise, <c>false</c>.
        /// </value>
        public bool IsSelectedComponents { get { return this._isSelectedComponents; } }

        /// <summary>
        /// Gets the components.
        /// </summary>
        /// <value>
        /// The components.
        /// </value>
        public HashSet<Guid> Components { get { return this._triggerdComponents; } }

        /// <summary>
        /// Gets the events.
        /// </summary>
        /// <value>
        /// The events.
        /// </value>
        public HashSet<FENROBEX.Data.Events.Enums.EventClass> Events { get { return this._triggerdEventsClass; } }

        /// <summary>
        /// Gets the custom events.
        /// </summary>
        /// <value>
        /// The custom events.
        /// </value>
        public HashSet<Tuple<FENROBEX.Data.Events.Enums.EventClass, uint>> CustomEvents { get { return this._triggerdCustomEvents; } }


        /// <summary>
        /// Determines whether [is do run event] [the specified e].
        /// </summary>
        /// <param name="ev">The ev.</param>
        /// <returns></returns>
        public bool DoRunTaskOnEVent(FENROBEX.Data.Events.EventBase ev)
        {
            // Events from outside FENROBEX are mapped to a shared custom-event ID, and 0 means there is
            // no mapping.
            if (ev.GeneratedBy != FENROBEX.Data.Events.Enums.GeneratedByEnum.FENROBEX.ToString())
            {
                Dictionary<FENROBEX.Data.Events.Enums.EventClass, uint> clss =
                                    Managers.EventsDetection.FENROBEXEventDetectionManager.Instance.GetSharedEvents;

                uint customId;
                if (!clss.TryGetValue(ev.Class, out customId))
                {
                    customId = 0;
                }

                // Outside events can start the task only when components are selected. Otherwise
                // this branch always returns false.
                if (this._isSelectedComponents)
                {
                    FENROBEX.Server.Components.FENROBEXLocalComponent localComponent;
                    // The result of TryGetLocalComponent is ignored, so an unknown ObjectID leaves
                    // localComponent null before it is used.
                    FENROBEX.Server.Managers.Components.SolsaVelsManager.Instance.TryGetLocalComponent(ev.ObjectID, out localComponent);

                    FENROBEX.Data.Common.Values.ListValuesContainer<uint> configList;
                    localComponent.TryGetLastConfiguration(FENROBEX.Data.Configurations.StandardConfigurationMapping.Instance.GetParameterBase(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.DETECTION_CUSTOM_EVENTS_FILTER), out configList);
                    //running only for what selected
                    if (configList == null || !configList.Contains(customId))
                    {
                        // The custom-event match is checked only when the component's filter list
                        // is missing or does not list this ID.
                        if (customId != 0 && this._triggerdCustomEvents.Contains(new Tuple<FENROBEX.Data.Events.Enums.EventClass, uint>(ev.Class, customId)))
                        {
                            return true;
                        }
                    }

                    // A plain event-class match starts the task whatever the custom-event result
                    // was.
                    if (this._triggerdEventsClass.Contains(ev.Class))
                    {
                        return true;
                    }
                }
            }
            else
            {
                // FENROBEX-generated PQ events are matched on their class together with their
                // configuration ID, cast to uint.
                FENROBEX.Data.Events.PQEvent pqEvent = ev as FENROBEX.Data.Events.PQEvent;
                if (pqEvent != null)
                {
                    if (this._triggerdCustomEvents.Contains(new Tuple<FENROBEX.Data.Events.Enums.EventClass, uint>(pqEvent.Class, (uint)pqEvent.ConfigurationID)))
                    {
                        return true;
                    }
                }

                if (this._triggerdEventsClass.Contains(ev.Class))
                {
                    return true;
                }
            }
            // No class match or custom match means the task does not run.
            return false;
        }

        /// <summary>
        /// Builds the trigger.
        /// </summary>
        private void BuildTrigger()
        {
            // A trigger that is not an event trigger, or fails to parse to one, leaves both sets
            // empty, so no event will ever start the task.
            FENROBEX.Data.Triggers.Event.FENROBEXEventTrigger eventTrigger =
                    FENROBEX.Data.Triggers.FENROBEXTriggerUtility.ParseXMLString(this.TriggerConfiguration) as FENROBEX.Data.Triggers.Event.FENROBEXEventTrigger;
            if (eventTrigger != null)
            {
                foreach (FENROBEX.Data.Events.Enums.EventClass cls in eventTrigger.SelectedEvents)
                {
                    this._triggerdEventsClass.Add(cls);
                }

                foreach (Tuple<FENROBEX.Data.Events.Enums.EventClass, uint> cls in eventTrigger.SelectedCustomEvents)
                {
                    this._triggerdCustomEvents.Add(cls);
                }
            }
        }

        /// <summary>
        /// Builds the components.
        /// </summary>
        private void BuildComponents()
        {
            // Any non-null selection marks the task as component-scoped, even when it lists no
            // components.
            FENROBEX.Data.Tasks.TaskSelectedComponentsAndTags componentsAndTags = this.TaskComponentsAndTags;
            if (componentsAndTags != null)
            {
                this._isSelectedComponents = true;

                foreach (FENROBEX.Data.Tasks.ExportDataTask.ComponentMeasurementPoint comp in componentsAndTags.SelectedComponents)
                {
                    this._triggerdComponents.Add(comp.SelectedCompID);
                }
            }
        }
    }

    /// <summary>
    /// FENROBEXScheduledTask
    /// </summary>
    public class FENROBEXScheduledTask : FENROBEXTask
    {
        /// <summary>
        ///  quartz trigger
        /// </summary>
        private Quartz.Spi.IOperableTrigger _quartzTrigger;

        /// <summary>
        /// The FENROBEX trigger
        /// </summary>
        private FENROBEX.Data.Triggers.Schedule.FENROBEXScheduleTrigger _fenrobexTrigger;

        /// <summary>
        /// The is day light saving sensitive
        /// </summary>
        private bool _isDayLightSavingSensitive;

        /// <summary>
        /// Initializes a new instance of the <see cref="FENROBEXScheduledTask" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="id">The identifier.</param>
        /// <param name="taskType">Type of the task.</param>
        /// <param name="taskCode">The task code.</param>
        /// <param name="taskVersion">The task version.</param>
        /// <param name="taskConfiguration">The task configuration.</param>
        /// <param name="triggerConfiguration">The trigger configuration.</param>
        /// <param name="componentsAndTags">The components and tags.</param>
        /// <param name="taskNotifications">The task notifications.</param>
        /// <param name="initiateQuartzTrigger">if set to <c>true</c> [initiate quartz trigger].</param>
        /// <param name="isInnerTask">if set to <c>true</c> [is inner task].</param>
        public FENROBEXScheduledTask(string name, Guid id, string taskType, string taskCode, Version taskVersion, string taskConfiguration,
                                    string triggerConfiguration, FENROBEX.Data.Tasks.TaskSelectedComponentsAndTags componentsAndTags,
                                    FENROBEX.Data.Tasks.TaskRequiredNotifications taskNotifications, bool initiateQuartzTrigger, bool isInnerTask)
            : base(name, id, taskType, taskCode, taskVersion, taskConfiguration, TaskTriggerType.SCHEDULED, triggerConfiguration, componentsAndTags, taskNotifications, isInnerTask)
        {
            // This is reset before BuildTaskTrigger, which may overwrite it through its out
            // parameter.
            this._isDayLightSavingSensitive = false;
            bool isSelectedTimeValid;
            long timeToChangeToGetValid;
            // Whether the chosen time is valid, and the adjustment it would need, are discarded
            // here. Callers that need them call BuildTaskTrigger again.
            this._quartzTrigger =  this.BuildTaskTrigger(initiateQuartzTrigger, out isSelectedTimeValid, out timeToChangeToGetValid);
        }

        /// <summary>
        /// Gets or sets the quartz trigger.
        /// </summary>
        /// <value>
        /// The quartz trigger.
        /// </value>
        public Quartz.Spi.IOperableTrigger QuartzTrigger { get { return this._quartzTrigger; } set { this._quartzTrigger = value; } }

        /// <summary>
        /// Gets the PQ scheduler trigger.
        /// </summary>
        /// <value>
        /// The PQ scheduler trigger.
        /// </value>
        public FENROBEX.Data.Triggers.Schedule.FENROBEXScheduleTrigger FENROBEXTrigger { get { return this._fenrobexTrigger; } }

        /// <summary>
        /// Gets a value indicating whether this instance is day light saving sensitive.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is day light saving sensitive; otherwise, <c>false</c>.
        /// </value>
        public bool IsDayLightSavingSensitive { get { return this._isDayLightSavingSensitive; } set { this._isDayLightSavingSensitive = value; } }


        /// <summary>
        /// Builds the task trigger.
        /// </summary>
        /// <param name="initiateQuartzTrigger">if set to <c>true</c> [initiate quartz trigger].</param>
        /// <param name="isSelectedTimeValid">if set to <c>true</c> [is selected time valid].</param>
        /// <param name="timeToChangeToGetValid">The time to change to get valid.</param>
        /// <returns></returns>
        public Quartz.Spi.IOperableTrigger BuildTaskTrigger(bool initiateQuartzTrigger, out bool isSelectedTimeValid, out long timeToChangeToGetValid)
        {
            // Returns null when initiateQuartzTrigger is false or parsing gives null. The outputs
            // then default to valid and 0.
            Quartz.Spi.IOperableTrigger quartzTrigger = null;
            isSelectedTimeValid = true;
            timeToChangeToGetValid = 0;
            // The schedule trigger is reparsed on every call, and a different trigger type makes
            // the cast throw.
            this._fenrobexTrigger =
                    (FENROBEX.Data.Triggers.Schedule.FENROBEXScheduleTrigger)FENROBEX.Data.Triggers.FENROBEXTriggerUtility.ParseXMLString(this.TriggerConfiguration);

            if (initiateQuartzTrigger && this._fenrobexTrigger != null)
            {
                // The builder also sets the daylight-saving flag directly through its out field.
                quartzTrigger = Common.Tasks.Utility.QuartzTriggerUtility.SchedulerTriggerToQuartzTriggerBuilder(
                                                        this._fenrobexTrigger, this.ID.ToString(), out isSelectedTimeValid , out timeToChangeToGetValid, out this._isDayLightSavingSensitive);
            }
            return quartzTrigger;
        }
    }

    /// <summary>
    /// FENROBEXTask
    /// </summary>
    public abstract class FENROBEXTask
    {
        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public Guid ID { get; private set; }

        /// <summary>
        /// Gets the type of the task code.
        /// </summary>
        /// <value>
        /// The type of the task code.
        /// </value>
        public string TaskCode { get; private set; }

        public Version TaskVersion { get; private set; }

        /// <summary>
        /// Gets the type of the task.
        /// </summary>
        /// <value>
        /// The type of the task.
        /// </value>
        public string TaskType { get; private set; }

        /// <summary>
        /// Gets or sets the configuration.
        /// </summary>
        /// <value>
        /// The configuration.
        /// </value>
        public string TaskConfiguration { get; set; }

        /// <summary>
        /// Gets the type of the trigger.
        /// </summary>
        /// <value>
        /// The type of the trigger.
        /// </value>
        public TaskTriggerType TriggerType { get; private set; }

        /// <summary>
        /// Gets or sets the trigger configuration.
        /// </summary>
        /// <value>
        /// The trigger configuration.
        /// </value>
        public string TriggerConfiguration { get; set; }

        /// <summary>
        /// Gets the task components and tags.
        /// </summary>
        /// <value>
        /// The task components and tags.
        /// </value>
        public FENROBEX.Data.Tasks.TaskSelectedComponentsAndTags TaskComponentsAndTags { get; private set; }

        /// <summary>
        /// Gets the required notifications.
        /// </summary>
        /// <value>
        /// The required notifications.
        /// </value>
        public FENROBEX.Data.Tasks.TaskRequiredNotifications TaskRequiredNotifications { get; private set; }




        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        public FENROBEX.Data.Tasks.Enums.TaskStatus LastStatus { get; set; }

        
        /// <summary>
        /// Gets or sets the last status lock.
        /// </summary>
        /// <value>
        /// The last status lock.
        /// </value>
        public object LastStatusLock { get; private set; }

        /// <summary>
        /// Gets or sets the last running start time.
        /// </summary>
        /// <value>
        /// The last running start time.
        /// </value>
        public long LastRunningStartTime { get; set; }

        /// <summary>
        /// Gets or sets the last running end time.
        /// </summary>
        /// <value>
        /// The last running end time.
        /// </value>
        public long LastRunningEndTime { get; set; }

        /// <summary>
        /// Gets or sets the progress.
        /// </summary>
        /// <value>
        /// The progress.
        /// </value>
        public double Progress { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is inner task.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is inner task; otherwise, <c>false</c>.
        /// </value>
        public bool IsInnerTask { get; private set; }

        /// <summary>
        /// Gets or sets the last result.
        /// </summary>
        /// <value>
        /// The last result.
        /// </value>
        public FENROBEXTaskResult LastResult { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FENROBEXTask" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="id">The identifier.</param>
        /// <param name="taskType">Type of the task.</param>
        /// <param name="taskCode">The task code.</param>
        /// <param name="taskVersion">The task version.</param>
        /// <param name="taskConfiguration">The task configuration.</param>
        /// <param name="triggerType">Type of the trigger.</param>
        /// <param name="triggerConfiguration">The trigger configuration.</param>
        /// <param name="componentsAndTags">task selected components and components point types.</param>
        /// <param name="taskNotifications">The task notifications.</param>
        public FENROBEXTask(string name, Guid id, string taskType, string taskCode, Version taskVersion, string taskConfiguration,
                            FENROBEX.Data.Tasks.Enums.TaskTriggerType triggerType, string triggerConfiguration,
                                FENROBEX.Data.Tasks.TaskSelectedComponentsAndTags componentsAndTags, FENROBEX.Data.Tasks.TaskRequiredNotifications taskNotifications, bool isInnerTask)
        {
            this.Name = name;
            this.ID = id;
            this.TaskType = taskType;
            this.TaskCode = taskCode;
            this.TaskVersion = taskVersion;
            this.TaskConfiguration = taskConfiguration;
            this.TriggerType = triggerType;
            this.TriggerConfiguration = triggerConfiguration;
            this.TaskComponentsAndTags = componentsAndTags;
            this.TaskRequiredNotifications = taskNotifications;
            // Callers lock on LastStatusLock to read and write LastStatus together with related
            // state. Every task starts as NOT_RUNNING.
            this.LastStatusLock = new object();
            this.LastStatus = FENROBEX.Data.Tasks.Enums.TaskStatus.NOT_RUNNING;
            this.IsInnerTask = isInnerTask;
        }
    }
}
