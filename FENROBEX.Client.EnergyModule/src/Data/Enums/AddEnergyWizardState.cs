/*
 * Four wizard steps, from initial configuration through feeder and widget setup to a successful
 * finish.
 */
namespace FENROBEX.Client.EnergyModule.Data.Enums
{
    public enum AddEnergyWizardState
    {
        EnergyInitialConfiguration,
        SelectFeeder,
        WidgetConfiguration,
        SuccessfulFinish
    }
}
