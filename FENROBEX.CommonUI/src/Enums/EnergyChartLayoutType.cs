/*
 * Layouts for energy charts, of which only the first four carry localized labels. Values follow
 * declaration order, so StackedBars is 0 while the similarly named StackedBar is 9; the two are
 * distinct and do not compare equal.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.CommonUI.Enums
{
    public enum EnergyChartLayoutType
    {
        [LocalizedDescription("Investigation_EnergyChartLayout_StackedBar", "Stacked Bars")]
        StackedBars,
        [LocalizedDescription("Investigation_EnergyChartLayout_SideBySideBar", "Side-by-Side Bars")]
        SideBySideBars,
        [LocalizedDescription("Investigation_EnergyChartLayout_Trend", "Trend")]
        Trend,
        [LocalizedDescription("Investigation_EnergyChartLayout_Pie", "Pie")]
        Pie,
        Combined,
        // Names the server and other parts use.
        Hourly,
        Daily,
        Monthly,
        Yearly,
        StackedBar,
        SideBySideBar,
        MagnitudeAngle,
        RealImaginary,
        ActiveReactiveApparent,
        VectorChart
    }
}
