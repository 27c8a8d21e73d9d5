/*
 * Holds a cost figure and a consumption figure as a plain pair of doubles.
 */
namespace FENROBEX.Client.EnergyModule.ViewModel.CostVersusCosumption
{
    class TOUVersusConsumptionSummary
    {
        public double Cost
        {
            get;set;
        }

        public double Consumption
        {
            get;set;
        }
    }
}
