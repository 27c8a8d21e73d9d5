/*
 * Demand calculation object with no state or behaviour beyond its base.
 */
namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
    public class DemandCalculationCurrentObjectViewModel : DemandCalculationObjectViewModel
    {
        public DemandCalculationCurrentObjectViewModel()
        {
        }
    }
}
