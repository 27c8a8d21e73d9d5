/*
 * Wraps one ConsumptionTableAggregation value and takes its display name from
 * aggregation.Description().
 */
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Translator;

namespace FENROBEX.Client.EnergyModule.ViewModel
{
    public class ConsumptionTableAggregationViewModel : BaseConsumptionWindowViewModel
    {
        public ConsumptionTableAggregationViewModel(ConsumptionTableAggregation aggregation) : base(aggregation.Description())
        {
            Aggregation = aggregation;
        }

        public ConsumptionTableAggregation Aggregation { get; private set; }

    }
}
