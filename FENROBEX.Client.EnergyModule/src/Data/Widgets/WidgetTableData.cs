/*
 * Holds table widget data: a DataTable for display and the chosen parameters, with a new WidgetID
 * on each construction.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;

namespace FENROBEX.Client.EnergyModule.Data.Widgets
{
    public class WidgetTableData : WidgetDataSource
    {
        public DataTable TableData { get; set; }
        public List<SelectedParametersData> SelectedParameters { get; set; } = new List<SelectedParametersData>();
        public WidgetTableData() : base(true)
        {
        }
        public override List<MeasurementParameterBase> GetSelectedParameters()
        {
            // Returns one entry per selected row, keeping order and repeats.
            return SelectedParameters.Select(x => x.MeasurementParameter).ToList().ConvertAll(x => x as MeasurementParameterBase);
        }
    }
}
