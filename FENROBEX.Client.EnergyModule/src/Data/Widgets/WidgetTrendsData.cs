/*
 * Holds trend-chart widget data: the chosen parameters, both series cleared on request, and each
 * billing configuration handed to each parameter.
 */
using System.Collections.Generic;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Translator;
using TelroLor;
using System.Linq;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.EnergyModule.Utils;
using FENROBEX.Data.TOU;

namespace FENROBEX.Client.EnergyModule.Data.Widgets
{
    public class WidgetTrendsData : WidgetChartData
    {
        public List<SelectedParametersData> SelectedParameters { get; set; } = new List<SelectedParametersData>();
        public override void ClearAllSeries()
        {
            // Empties the compare and main series inherited from WidgetChartData, while the
            // selected parameter list stays as it is.
            EnergyCompareToSeries.Clear();
            EnergySeries.Clear();
        }
        public override void UpdateData(List<TOUConfigurationData> billings)
        {
            foreach (var item in billings)
            {
                foreach (var meas in SelectedParameters)
                {
                    // Nested order: for 2 billings and 3 parameters, each parameter is updated
                    // with the first billing before any sees the second.
                    meas.UpdateChargeData(item);
                }
            }
        }
        public override List<MeasurementParameterBase> GetSelectedParameters()
        {
            // Distinct with the default equality drops repeated parameters and keeps the order of
            // first occurrence.
            return SelectedParameters.Select(x => x.MeasurementParameter).ToList().ConvertAll(x => x as MeasurementParameterBase).Distinct().ToList();
        }
    }
}
