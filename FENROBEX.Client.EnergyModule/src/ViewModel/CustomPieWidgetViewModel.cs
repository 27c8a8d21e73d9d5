/*
 * Turns each energy series into a single summed value, so a pie widget can show one slice per
 * series. It reuses the base class's fetch and pivots by the grouping chosen for the first
 * selected parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using FENROBEX.Client.EnergyModule.Data.Widgets;
using FENROBEX.Client.EnergyModule.Utils;
using FENROBEX.Data.EnergyModule;
using FENROBEX.Data.Measurements;
using FENROBEX.Translator;


namespace FENROBEX.Client.EnergyModule.ViewModel
{
    [Serializable, XmlInclude(typeof(WidgetPieData))]
    public class CustomPieWidgetViewModel : CustomChartWidgetViewModel
    {
        private readonly string TARIFF_STR = $"{TranslationManager.Instance.TranslateOrSetDefault("System_TOU_Tariff", "Tariff")} - ";
        private readonly string SHIFT_STR = $"{TranslationManager.Instance.TranslateOrSetDefault("System_TOU_Shift", "Shift")} - ";

        private WidgetPieData PieData => WidgetData.Item2 as WidgetPieData;

        /// <summary>
        /// Each series from the base must be a SeriesDateTime with at least one time stamp. For
        /// example, values 2, 3 and 5 collapse to one point of 10, stamped with the series' first
        /// time stamp and keeping its name, units and color.
        /// </summary>
        protected override async Task<List<SeriesBase>> BuildSeries(bool isCompare)
        {
            var sumOfRanges = await base.BuildSeries(isCompare);
            var result = new List<SeriesBase>();
            foreach(var series in sumOfRanges)
            {
                var newSeries = new SeriesDateTime();
                newSeries.Values.Add(series.Values.Sum());
                newSeries.TimeStamps.Add((series as SeriesDateTime).TimeStamps[0]);
                newSeries.Color = series.Color;
                newSeries.Units = series.Units;
                newSeries.Name = series.Name;
                result.Add(newSeries);
            }
            return result;
        }

        /// <summary>
        /// Ignores paramType, so the measurement and cost requests share the first parameter's
        /// GroupedBy. BuildSeries calls this only when some parameter is selected, so First always
        /// finds one.
        /// </summary>
        protected override GroupingType GetPivotBy(EnergyParameterType? paramType = null)
        {
            return PieData.SelectedParameters.First().GroupedBy.Value.ConvertToGroupingType();
        }

        protected override GroupingType GetGroupedBy(EnergyParameterType? paramType = null)
        {
            return GroupingType.TimeStamp;
        }

        protected override IEnumerable<SelectedParametersData> GetSelectedParametes()
        {
            return PieData.SelectedParameters;
        }
    }
}
