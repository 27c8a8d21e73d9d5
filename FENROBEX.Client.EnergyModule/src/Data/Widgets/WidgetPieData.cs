/*
 * Holds pie-chart widget data: the chosen parameters, each of which receives every billing
 * configuration on update.
 */
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.TOU;
using FENROBEX.Translator;
using TelroLor;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.EnergyModule.Utils;

namespace FENROBEX.Client.EnergyModule.Data.Widgets
{
    public class WidgetPieData : WidgetChartData
    {
        public List<PieSelectedParametersData> SelectedParameters { get; set; } = new List<PieSelectedParametersData>();
        public override void UpdateData(List<TOUConfigurationData> billings)
        {
            // Every billing goes to every selected parameter, one billing at a time: 2 billings
            // and 3 parameters make 6 UpdateChargeData calls.
            foreach (var item in billings)
            {
                foreach (var meas in SelectedParameters)
                {
                    meas.UpdateChargeData(item);
                }
            }
        }
        public override List<MeasurementParameterBase> GetSelectedParameters()
        {
            // Keeps order and repeats, unlike the trends widget, which removes duplicates.
            return SelectedParameters.Select(x => x.MeasurementParameter).ToList().ConvertAll(x => x as MeasurementParameterBase);
        }
    }
}
