/*
 * Declares two enums whose members carry explicit values starting at 1, so neither enum has a zero
 * member.
 */
namespace FENROBEX.Site.Common.CommonObjects
{
    public enum PriredorChartType
    {
        PCC = 1,
        MSC = 2,
        WTG = 3
    }

    public enum PriredorSubReport
    {
        PCC_OVER_VOLTAGE = 1,
        PCC_PF_OUT_LIMIT = 2,
        PCC_FREQ_OUT_LIMIT = 3, 
        LVRT = 4
    }
}
