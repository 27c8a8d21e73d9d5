namespace FENROBEX.CommonReport
{
    public enum StyleTypeEnum
    {
        EvenRowsStyle,
        OddRowsStyle,
        TableHeaderStyle,
        TablePassResultStyle,
        TableFailResultStyle,
        TableFailByTargetResultStyle,
        TitleStyle,
        DateTitleStyle,
        SpecificHarmonicTitleStyle,
        HarmonicTableStyle,
        EventSummaryStyle
    }

    /// <summary>
    /// Has a single member, ResultRule.
    /// </summary>
    enum FormatRuleType
    {
        ResultRule
    }

    /// <summary>
    /// Kind of graphic element a report section holds, either a table or a chart.
    /// </summary>
    public enum GraphicElementEnum
    {
        Table,
        Chart
    }
}
