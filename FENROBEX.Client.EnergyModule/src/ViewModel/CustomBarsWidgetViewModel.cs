/*
 * Bars widget view model that answers the base chart's queries for the selected parameters, pivot
 * and grouping from the bars data held in the widget data.
 */
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.Data.Widgets;
using FENROBEX.Client.EnergyModule.Utils;
using FENROBEX.Data.EnergyModule;
using FENROBEX.Data.LocalizationSettings;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Client.EnergyModule.ViewModel
{
    public class CustomBarsWidgetViewModel : CustomChartWidgetViewModel
    {
        private CostEnergyObject _costObjectForDemand;
        private CostEnergyObject _costCompareObjectForDemand;

        public CustomBarsWidgetViewModel() : base()
        {

        }

        /// <summary>
        /// Uses an as cast, so this is null when Item2 is not WidgetBarsData.
        /// </summary>
        private WidgetBarsData BarsData
        {
            get => WidgetData.Item2 as WidgetBarsData;
        }

        protected override IEnumerable<SelectedParametersData> GetSelectedParametes()
        {
            return BarsData.SelectedParameters;
        }

        /// <summary>
        /// Ignores paramType and takes PivotBy from the first selected parameter, so every
        /// parameter shares one pivot. It needs at least one selected parameter with a PivotBy
        /// value.
        /// </summary>
        protected override GroupingType GetPivotBy(EnergyParameterType? paramType)
        {
            var result = BarsData.SelectedParameters.First().PivotBy;
            return EnergyUtils.ConvertToGroupingType(result.Value);
        }

        /// <summary>
        /// Same rule as GetPivotBy: GroupedBy comes from the first selected parameter whatever
        /// paramType is.
        /// </summary>
        protected override GroupingType GetGroupedBy(EnergyParameterType? paramType)
        {
            var result = BarsData.SelectedParameters.First().GroupedBy;
            return EnergyUtils.ConvertToGroupingType(result.Value);
        }
    }
}
