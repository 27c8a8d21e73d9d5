/*
 * Widget kinds whose resource keys name wizard tab titles: trends, bars, pie, table, billing and
 * library widgets. Each attribute supplies the key and a fallback title, and Trends, as 0, is the
 * default value.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.EnergyModule.Data.Enums
{
    public enum WidgetType
    {
        [LocalizedDescription("EnergyModule_Wizard_WidgetTabTitle_Title", "Trends")] 
        Trends,
        [LocalizedDescription("EnergyModule_Wizard_WidgetTabTitle_Bars", "Bars")] 
        Bars,
        [LocalizedDescription("EnergyModule_Wizard_WidgetTabTitle_Pie", "Pie")] 
        Pie,
        [LocalizedDescription("EnergyModule_Wizard_WidgetTabTitle_Table", "Table")] 
        Table,
        [LocalizedDescription("EnergyModule_Wizard_WidgetTabTitle_Billing", "Billing")]
        Billing,
        [LocalizedDescription("EnergyModule_Wizard_WidgetTabTitle_LibraryWidget", "Library widgets")] 
        Library
    }
}
