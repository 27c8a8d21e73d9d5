/*
 * Chart series shapes: none, three bar layouts, a trend line, or a pie.
 */
namespace FENROBEX.Client.EnergyModule.Data
{
    public enum EnergySeriesType
    {
        None,  
        BarStacked,
        BarSideBySide,
        BarStackedSideBySide,
        Trend,
        Pie,        
    }
}
