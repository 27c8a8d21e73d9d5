/*
 * Wraps one AggregationType as a consumption-window view model, using the aggregation's
 * description as its display name and keeping the value for later reads.
 */
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Translator;

namespace FENROBEX.Client.EnergyModule.ViewModel.Consumption
{
    public class AggregationViewModel : BaseConsumptionWindowViewModel
    {
        public AggregationViewModel(AggregationType aggregation) :
            base(aggregation.Description())
        {
            Aggregation = aggregation;
        }

        public AggregationType Aggregation { get; private set; }
    }
}
