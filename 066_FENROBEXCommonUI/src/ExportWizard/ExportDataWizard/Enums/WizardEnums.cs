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
        Summery = 17,
        NewTaskCreated = 18,
        SpceialSettings = 19,
        DigitalEventChannelsConfiguration = 20,
        UnitTypeSelection = 21,
        MaintenanceActionSelection = 22,
        DataAvailabilityConfigurations = 23,
        SelectPQDIFExportEvents = 24,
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
        SelectTriggerType = 2,
        TriggerConfiguration = 3,
        ScheduleTriggerConfiguration = 4, 
        DataTimeIntervalConfiguration = 5,
        ComponentsSelection = 6,
        RecordsTypesSelection = 7,
        SelectComplianceParams = 8,
        NotificationsConfigurations = 9, 
        Summery = 10,
        NewTaskCreated = 11,
        SelectSpecialConfigurations = 12,
        EventsRecordsSelection =13,
        G3LCMTest=14
    }
}

namespace FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Enums
{
    /// <summary>
    /// Ftp protocol type
    /// </summary>
    public enum FTPProtocolTypeEnum
    {
        [FENROBEX.Translator.Utils.LocalizedDescriptionAttribute("Common_AddDataTaskWizard_FTPProtocolTypeEnum_Active", "Active")]
        Active,

        [FENROBEX.Translator.Utils.LocalizedDescriptionAttribute("Common_AddDataTaskWizard_FTPProtocolTypeEnum_Passive", "Passive")]
        Passive
    }
}
