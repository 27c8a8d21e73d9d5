namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups.Server_Configurations.Events.Wizard
{
    /// <summary>
    /// Defines the set of wizard actions for new event configuration,
    /// relies on linear relation, do not change order!!!.
    /// </summary>
    public enum NewEventWizardState
    {
        SelectEventType,
        EventAggregationConfiguration,
        EventConfiguration,
        CustomGeneralConfig,
        CustomPredetectionConfig,
        CustomActivateConfig,
        CustomDeactivateConfig,
        CustomCancelConfig,
        /// <summary>
        /// Final state, reached after the event has been saved.
        /// </summary>
        EventAdded
    }
}
