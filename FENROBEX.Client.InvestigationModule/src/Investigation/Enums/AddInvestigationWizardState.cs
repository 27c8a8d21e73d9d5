/*
 * Steps of the add-investigation wizard, ending in SuccessfulFinish.
 */
namespace FENROBEX.Client.Investigation.Enums {
    public enum AddInvestigationWizardState {
        SelectDataSource,
        SelectTime,
        SelectChartDisplayType,
        WizardConfig,
        SuccessfulFinish
    }
}
