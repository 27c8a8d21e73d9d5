namespace FENROBEX.Client.Investigation.Enums {
    /// <summary>
    /// Which wizard is opened. Each value matches a wizard command in
    /// IInvestigationDialogController.
    /// </summary>
    public enum InvestigationWizardType {
        AddInvestigation,
        AddView,
        AddChart,
        AddRemoveParameters,
        AddRemoveEventTypes,
        AddComponentsToExistingInvestigation,
        ChangeScatterEventType,
        SelectParameter,
        // Names the server and other parts use.
        Default
    }
}
