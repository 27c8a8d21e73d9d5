/*
 * Declares the numbered steps of the export data wizard and the export report wizard, and the FTP
 * transfer mode, split over three blocks of the same namespace. Every wizard step has an explicit
 * value, so reordering members keeps their numbers. The two step enums reuse the same numbers for
 * different steps, so a stored number can only be read back with the enum it came from. The FTP
 * enum uses implicit values, so its member order defines its numbers.
 */
namespace FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Enums
{
    /// <summary>
    /// States of the export data wizard
    /// </summary>
    public enum ExportDataWizardState
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 is not a named state.
        /// </summary>
        SelectTaskName = 1,
        SelectTriggerType = 2,
        TriggerConfiguration = 3,  
        ScheduleTriggerConfiguration = 4,      
        DataTimeIntervalConfiguration = 5,
        ComponentsSelection = 6,
        RecordsTypeSelection = 7, 
        LowParametersConfiguration = 8,
        HighParametersEventBaseConfiguration = 9,
        WaveformParametersEventBaseConfiguration = 10,
        HighParametersPeriodicBaseConfiguration = 11,
        WaveformParametersPeriodicBaseConfiguration = 12,
        EnergyParametersConfiguration = 13,
        EventRecordsSelection = 14,
        EventsLogSelection = 15,
        NotificationsConfigurations = 16,        
        /// <summary>
        /// Renaming a member such as Summery keeps its number 17 but changes its name, so text
        /// written by Enum.ToString would no longer parse back with Enum.Parse.
        /// </summary>
        Summery = 17,
        NewTaskCreated = 18,
        SpceialSettings = 19,
        DigitalEventChannelsConfiguration = 20,
        UnitTypeSelection = 21,
        MaintenanceActionSelection = 22,
        DataAvailabilityConfigurations = 23,
        /// <summary>
        /// SelectPQDIFExportEvents = 24 closes a run from 1 to 24 with no gaps, and the members
        /// below continue it without gaps from 25 to 71.
        /// </summary>
        SelectPQDIFExportEvents = 24,
        // Names the server and other parts use.
        WizardEndWithSuccess = 25,
        SelectExportTask = 26,
        SelectComponents = 27,
        ShowEvents = 28,
        NotificationSettings = 29,
        WizardEndWithFailure = 30,
        Done = 31,
        InitialConfigurationPage = 32,
        WizardCompletedSuccessfully = 33,
        TaskInitialConfigurationState = 34,
        ScheduleConfigurationState = 35,
        QuarterlyConfigurationState = 36,
        TriggerTypeSelectionState = 37,
        ComponentsConfigurationState = 38,
        DataIntervalConfigurationState = 39,
        CreatingNewTaskState = 40,
        RecordsTypeSelectionState = 41,
        EventConfigurationState = 42,
        ResultVisualizationState = 43,
        InitialConfiguration = 44,
        ComponentSelection = 45,
        ExportDataConfiguration = 46,
        NotificationsConfigurationWindow = 47,
        TaskCanBeCreated = 48,
        RunEndedSuccessfully = 49,
        TaskInitialConfigurationTypePage = 50,
        FinalNotifications = 51,
        InitialComfiguration = 52,
        SelectPeriodicParams_Low = 53,
        SelectEventBaseParams_High = 54,
        InitialExport = 55,
        SelectEventsPQDIF = 56,
        SelectWaveformResoultion = 57,
        SelectWaveformParams_High = 58,
        SelectConnectionType = 59,
        SelectDataAndSendType = 60,
        SelectUnitType = 61,
        SelectActionType = 62,
        Notifications = 63,
        End = 64,
        TaskInitialDataConfiguration = 65,
        SelfClosingWizard = 66,
        SingleConfiguration = 67,
        ScheduleConfigurations = 68,
        ScheduleDataSaveingPeriod = 69,
        CustomTaskConfiguration = 70,
        /// <summary>
        /// A member added after this one with no value would take 72, one more than the previous
        /// member.
        /// </summary>
        EventsConfiguration = 71,
    }
}

namespace FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Enums
{
    /// <summary>
    /// States of the export report wizard
    /// </summary>
    public enum ExportReportWizardState
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 is not a named state. These numbers
        /// overlap those of ExportDataWizardState but name different steps; for example, 8 is
        /// LowParametersConfiguration there and SelectComplianceParams here.
        /// </summary>
        SelectTaskName = 1,
        /// <summary>
        /// Together with SelectTaskName above, steps 1 to 6 have the same names and numbers as in
        /// ExportDataWizardState, so casting between the two enums keeps these six steps; from 7 on
        /// the names differ, for example RecordsTypeSelection there and RecordsTypesSelection here.
        /// </summary>
        SelectTriggerType = 2,
        TriggerConfiguration = 3,
        ScheduleTriggerConfiguration = 4, 
        DataTimeIntervalConfiguration = 5,
        ComponentsSelection = 6,
        RecordsTypesSelection = 7,
        SelectComplianceParams = 8,
        /// <summary>
        /// The same name can have different numbers in the two enums: NotificationsConfigurations
        /// is 9 here but 16 there, and Summery is 10 here but 17 there.
        /// </summary>
        NotificationsConfigurations = 9, 
        Summery = 10,
        NewTaskCreated = 11,
        SelectSpecialConfigurations = 12,
        EventsRecordsSelection =13,
        /// <summary>
        /// G3LCMTest = 14 ends the run from 1 to 14, and the members below continue it without gaps
        /// from 15 to ExportReportSucceeded = 36.
        /// </summary>
        G3LCMTest=14,
        // Names the server and other parts use.
        NotDetected = 15,
        PDFAdobeAcrobatNotDetected = 16,
        ReportSessionLocked = 17,
        Disposed = 18,
        Initial = 19,
        TriggerTypePage_Show = 20,
        TaskAddedSuccessfully = 21,
        SelectComponentsPage_Show = 22,
        TimeSchedulePage_Show = 23,
        Notifications_WithoutAttachments = 24,
        ExportTaskName = 25,
        ExportConfigurationPage = 26,
        ExportScheduleConfiguration = 27,
        ExportTaskTriggerType = 28,
        ExportReportAndNotificationsConfiguration = 29,
        ExportIncludedDataIntervalConfiguration = 30,
        ExportComponentsAndParameters = 31,
        ExportRecordsType = 32,
        ExportReportAndNotificationsConfigurationDone = 33,
        ExportEventRecordtsConfiguration = 34,
        ExportTaskNotifications = 35,
        ExportReportSucceeded = 36
    }
}

namespace FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Enums
{
    /// <summary>
    /// Ftp protocol type
    /// </summary>
    public enum FTPProtocolTypeEnum
    {
        /// <summary>
        /// Values are implicit, so Active is 0 and therefore the default value, and Passive is 1.
        /// </summary>
        [FENROBEX.Translator.Utils.LocalizedDescriptionAttribute("Common_AddDataTaskWizard_FTPProtocolTypeEnum_Active", "Active")]
        Active,

        [FENROBEX.Translator.Utils.LocalizedDescriptionAttribute("Common_AddDataTaskWizard_FTPProtocolTypeEnum_Passive", "Passive")]
        Passive,
        // Names the server and other parts use.
        FTPPPassive,
        /// <summary>
        /// FTPPPassive takes 2 and FTPPActive takes 3, the reverse of the Active 0 and Passive 1
        /// order, and neither carries a LocalizedDescription attribute.
        /// </summary>
        FTPPActive
    }
}
