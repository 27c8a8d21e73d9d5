using FENROBEX.Translator.Utils;
using System;

namespace FENROBEX.CommonUI.ExportWizard.Enums
{
    /// <summary>
    /// Specifies Months for Yearly task
    /// </summary>
    public enum MonthNames
    {
        /// <summary>
        /// Numbered 1 to 12, matching DateTime.Month, so January is 1 and December is 12. The value
        /// 0 has no name.
        /// </summary>
        [LocalizedDescriptionAttribute("Common_AddTaskWizard_ScheduleTimePeriod_January", "January")]
        January = 1,
        [LocalizedDescriptionAttribute("Common_AddTaskWizard_ScheduleTimePeriod_February", "February")]
        February = 2,
        [LocalizedDescriptionAttribute("Common_AddTaskWizard_ScheduleTimePeriod_March", "March")]
        March = 3,
        [LocalizedDescriptionAttribute("Common_AddTaskWizard_ScheduleTimePeriod_April", "April")]
        April = 4,
        [LocalizedDescriptionAttribute("Common_AddTaskWizard_ScheduleTimePeriod_May", "May")]
        May = 5,
        [LocalizedDescriptionAttribute("Common_AddTaskWizard_ScheduleTimePeriod_June", "June")]
        June = 6,
        [LocalizedDescriptionAttribute("Common_AddTaskWizard_ScheduleTimePeriod_July", "July")]
        July = 7,
        [LocalizedDescriptionAttribute("Common_AddTaskWizard_ScheduleTimePeriod_August", "August")]
        August = 8,
        [LocalizedDescriptionAttribute("Common_AddTaskWizard_ScheduleTimePeriod_September", "September")]
        September = 9,
        [LocalizedDescriptionAttribute("Common_AddTaskWizard_ScheduleTimePeriod_October", "October")]
        October = 10,
        [LocalizedDescriptionAttribute("Common_AddTaskWizard_ScheduleTimePeriod_November", "November")]
        November = 11,
        [LocalizedDescriptionAttribute("Common_AddTaskWizard_ScheduleTimePeriod_December", "December")]
        December = 12,
    }

    /// <summary>
    /// Type of resolution to select in parameters page
    /// </summary>
    public enum ParametersSelectionResolutionType
    {
        /// <summary>
        /// Values are implicit, from LowResolution = 0 to EnergyResolution = 3.
        /// </summary>
        LowResolution,
        HighResolution,
        WaveformResolution,
        EnergyResolution,
        TrendAndHighResolutionInMultipleTables
    }

    /// <summary>
    /// Possible states after call method ParseTaskConfiguration
    /// </summary>
    public enum ParseTaskConfigurationStatus
    {
        /// <summary>
        /// Wizard will work in mode NewTask
        /// </summary>
        NewTask,

        /// <summary>
        /// Wizard will work in mode EditTask
        /// </summary>
        ExistingTask,

        /// <summary>
        /// In this state, the wizard will work in DefaultMode 
        /// with the "ExportDataWizard.DefaultParseTaskConfiguration"
        /// setting configuration and the UI state will be set as not
        /// supported.
        /// </summary>
        FailedToReadConfigurationOfExistingTask,

        /// <summary>
        /// In this state, the wizard will work in DefaultMode 
        /// with the "ExportDataWizard.DefaultParseTaskConfiguration"
        /// setting configuration and the UI state will be set as not
        /// supported.
        /// </summary>
        FailedToReadConfigurations,

        /// <summary>
        /// The wizard will work in DefaultMode 
        /// with the "ExportDataWizard.DefaultParseTaskConfiguration"
        /// setting configuration and the UI state will be the same as in "Failed" state.
        /// </summary>
        Empty,
        // Names the server and other parts use.
        ParseSuccessfully,
        ParseSuccessfullyWithTaskIdAndEditDetails,
        TaskIdMissing,
        TaskIdWithoutConfiguration,
        ParseFailed,
        config_ok,
        guid_ok,
        defult_conf,
        config_failed,
        guid_failed,
        CreateNew,
        EditTask,
        CreateAfterFailedParseEmptyConfiguration,
        AddonConfigurationInvalidOrMissing,
        TaskTypeInvalidOrMissing,
        NewTaskWithSettings,
        EditExistingTaskWithSettings,
        NewTaskWithoutSettings,
        EditExistingTaskWithoutSettings,
        InvalidParameter,
        Success,
        WizardRunningInEditMode,
        ConfigurationFoundInvalid,
        EmptyOrMissingConfigurations,
        Error_WhileParsingConfigurations,
        NULL_CONFIGURATION,
        INVALID_CONFIGURATION,
        CONFIGURATION_MISSING,
        RunningWithArgumentsForAddNewTask,
        RunningWithArgumentsForEditTask,
        RunningWithNoArgumentsForAddNewTask,
        ConfigurationIsMissingForFinding,
        ConfigurationIsMissingForNew,
        OK,
        OK_AND_RUNNING_IN_EDIT,
        MISPRINTED,
        INCOMPLETE,
        UpdateExistTask,
        AddNewTask,
        NotExistScenario,
        MissingInitialConfigurationContainer,
        RequiredConfigurationRetrivalFailure,
    }

    /// <summary>
    /// Available time period for schedule task
    /// </summary>
    public enum ScheduleTimePeriod
    {
        /// <summary>
        /// Values are implicit, from Hourly = 0 to Yearly = 4, so the order defines the numbers.
        /// </summary>
        [LocalizedDescriptionAttribute("Common_AddTaskWizard_ScheduleTimePeriod_Hourly", "Hourly")]
        Hourly,
        [LocalizedDescriptionAttribute("Common_AddTaskWizard_ScheduleTimePeriod_Daily", "Daily")]
        Daily,
        [LocalizedDescriptionAttribute("Common_AddTaskWizard_ScheduleTimePeriod_Weekly", "Weekly")]
        Weekly,
        [LocalizedDescriptionAttribute("Common_AddTaskWizard_ScheduleTimePeriod_Monthly", "Monthly")]
        Monthly,
        [LocalizedDescriptionAttribute("Common_AddTaskWizard_ScheduleTimePeriod_Yearly", "Yearly")]
        Yearly,
    }

    /// <summary>
    /// Single configuration error state
    /// </summary>
    public enum SingleConfigurationErrorState
    {
        /// <summary>
        /// In case time is not legal for specific running time
        /// </summary>
        SpecificRunningTimeError,

        /// <summary>
        /// In case start time is empty
        /// </summary>
        StartTimeError,

        /// <summary>
        /// In case end time is empty
        /// </summary>
        EndTimeError,

        /// <summary>
        /// No error state
        /// </summary>
        NoError,
    }

    /// <summary>
    /// Backed by a byte. The values 0 to 2 are explicit.
    /// </summary>
    public enum TimeFormats : byte
    {
      [LocalizedDescriptionAttribute("Common_Wizard_TimeFormats_Local", "Local")] // local time zone display
      Local = 0,         
      [LocalizedDescriptionAttribute("Common_Wizard_TimeFormats_ISO8601UTC", "ISO8601 UTC")] // in UTC format
      ISO8601UTC = 1,    
      [LocalizedDescriptionAttribute("Common_Wizard_TimeFormats_ISO8601Local", "ISO8601 Local")] // in local format
      ISO8601Local = 2,     
      // Names the server and other parts use.
      FENROBEXStandard = 3,
      ISO8601Local_time = 4,
      ISO8601Without_Local_Time = 5,
    }

    /// <summary>
    /// Location of the toolbar buttons in respect to its parent
    /// </summary>
    public enum ToolBarLocation
    {
        /// <summary>
        /// None is 0, so it is the default location.
        /// </summary>
        None,
        Left,
        Center,
        Right,
        // Names the server and other parts use.
        TopLeft,
        TopRight
    }

    /// <summary>
    /// Trigger types
    /// </summary>
    public enum TriggerType
    {
        /// <summary>
        /// None
        /// </summary>
        [LocalizedDescriptionAttribute("Common_Wizard_TaskType_None", "None")]
        None = 4,

        /// <summary>
        /// Event base trigger type
        /// </summary>
        [LocalizedDescriptionAttribute("Common_Wizard_TaskType_EventBaseTask", "Event Base Task Run")]
        EventBase = 1,

        /// <summary>
        /// Schedule base trigger type
        /// </summary>
        [LocalizedDescriptionAttribute("Common_Wizard_TaskType_ScheduleBaseTask", "Scheduled Task Run")]
        Schedule = 2,

        /// <summary>
        /// Specific time trigger type
        /// </summary>
        [LocalizedDescriptionAttribute("Common_Wizard_TaskType_SingleTask", "Single Task Run")]
        Single = 3,

        /// <summary>
        /// No trigger type
        /// </summary>
        [LocalizedDescriptionAttribute("Common_Wizard_TaskType_Continuous", "Continuous Run")]
        Continuous = 0,
        // Names the server and other parts use.
        PeriodicAndEvents = 5,
        DontExport = 6,
        PeriodicOnly = 7,
        EventsOnly = 8,
        NotSupported = 9,
        UnKnown = 10,
        Periodic = 11,
        PeriodicAndEvent = 12,
        FileFeeder = 13,
        NotDefinedYet = 14,
        ScheduleBase = 15,
        NoTrigger = 16,
        OnBinaryWrittenManual = 17,
        OnManual = 18,
        OnBinaryWrittenAuto = 19,
        OnRequest = 20,
        UIRequestManual = 21,
        Event = 22,
        EventBasedPeriodicData = 23,
        INVALID_TRIGGER = 24,
        DISPATCHER_MANUAL = 25,
        DISPATCHER_AUTOMATIC = 26,
        PQM_MANUAL = 27,
        SCHEDULER_TASK = 28,
        ImmediateTrigger = 29,
        ZeroTrigger = 30,
        GeneralEventsTrigger = 31,
        ModbusEventsTrigger = 32,
        Instance = 33,
        Dependency = 34,
        PeriodicAndOnAlarm = 35,
        OnAlarm = 36,
        Manual = 37,
        OnTaskAdded = 38,
        Continuos = 39,
        OneTime = 40,
    }

    public enum ValidationResultsEnum
    {
        /// <summary>
        /// None is 0, so an unset result is distinguished from both Success and Fail.
        /// </summary>
        None,
        Success,
        Fail,
        // Names the server and other parts use.
        NotAnalyzed,
        OK
    }

    /// <summary>
    /// Weeks from week days names
    /// </summary>
    public enum WeekDaysNames
    {
        /// <summary>
        /// Numbered 0 to 6 from Sunday, the same numbering as System.DayOfWeek, so casting between
        /// the two keeps the same day.
        /// </summary>
        [LocalizedDescriptionAttribute("Common_AddTaskWizard_RangeofRecurrence_Sunday", "Sunday")]
        Sunday = 0,
        [LocalizedDescriptionAttribute("Common_AddTaskWizard_RangeofRecurrence_Monday", "Monday")]
        Monday = 1,
        [LocalizedDescriptionAttribute("Common_AddTaskWizard_RangeofRecurrence_Tuesday", "Tuesday")]
        Tuesday = 2,
        [LocalizedDescriptionAttribute("Common_AddTaskWizard_RangeofRecurrence_Wednesday", "Wednesday")]
        Wednesday = 3,
        [LocalizedDescriptionAttribute("Common_AddTaskWizard_RangeofRecurrence_Thursday", "Thursday")]
        Thursday = 4,
        [LocalizedDescriptionAttribute("Common_AddTaskWizard_RangeofRecurrence_Friday", "Friday")]
        Friday = 5,
        [LocalizedDescriptionAttribute("Common_AddTaskWizard_RangeofRecurrence_Saturday", "Saturday")]
        Saturday = 6,
    }

    /// <summary>
    /// Weeks ordinal numbers in a month 
    /// </summary>
    public enum WeeksNumInMonth
    {
        /// <summary>
        /// Numbered 1 to 4. The value 0 has no name.
        /// </summary>
        [LocalizedDescriptionAttribute("Common_AddTaskWizard_ScheduleTimePeriod_First", "First")]
        First = 1,
        [LocalizedDescriptionAttribute("Common_AddTaskWizard_ScheduleTimePeriod_Second", "Second")]
        Second = 2,
        [LocalizedDescriptionAttribute("Common_AddTaskWizard_ScheduleTimePeriod_Third", "Third")]
        Third = 3,
        [LocalizedDescriptionAttribute("Common_AddTaskWizard_ScheduleTimePeriod_Fourth", "Fourth")]
        Fourth = 4,
    }
}
