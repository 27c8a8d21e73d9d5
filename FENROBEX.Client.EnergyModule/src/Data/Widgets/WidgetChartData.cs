/*
 * Base data for chart widgets: passes true to the WidgetDataSource constructor and holds the main
 * and compare-to series lists, both starting empty.
 */
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.EnergyModule;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.TOU;
using FENROBEX.Translator;
using System.Collections.Generic;
using FENROBEX.CommonUI.ViewModels;

namespace FENROBEX.Client.EnergyModule.Data.Widgets
{
    public class WidgetChartData : WidgetDataSource
    {
        public WidgetChartData() : base(true)
        {
        }
        public List<SeriesBase> EnergySeries { get; set; } = new List<SeriesBase>();
        public List<SeriesBase> EnergyCompareToSeries { get; set; } = new List<SeriesBase>();
    }
}
