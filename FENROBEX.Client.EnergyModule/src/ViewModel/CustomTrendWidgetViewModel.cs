/*
 * Configures the custom chart widget for trend data. Parameters come from the widget's trend data,
 * cost is pivoted as a total while other types pivot by component, and nothing is grouped.
 */
using System.Collections.Generic;
using FENROBEX.Client.EnergyModule.Data.Widgets;
using FENROBEX.Data.EnergyModule;

namespace FENROBEX.Client.EnergyModule.ViewModel
{
  public class CustomTrendWidgetViewModel : CustomChartWidgetViewModel
  {
    /// <summary>
    /// Null when the second item of the widget data is not WidgetTrendsData.
    /// </summary>
    private WidgetTrendsData TrendData => WidgetData.Item2 as WidgetTrendsData;

    protected override IEnumerable<SelectedParametersData> GetSelectedParametes()
    {
      return TrendData.SelectedParameters;
    }

    protected override GroupingType GetPivotBy(EnergyParameterType? paramType)
    {
      if (paramType.HasValue && paramType.Value == EnergyParameterType.Cost)
        return GroupingType.Total;
      return GroupingType.Component;
    }

    protected override GroupingType GetGroupedBy(EnergyParameterType? paramType)
    {
      return GroupingType.None;
    }

    public CustomTrendWidgetViewModel TrendWidgetVM => this;
  }
}
