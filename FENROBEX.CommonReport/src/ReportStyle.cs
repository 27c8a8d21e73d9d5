/*
 * Enumerations naming report styles, format rule kinds and graphic element kinds used by the
 * common report code.
 */
namespace FENROBEX.CommonReport
{
    /// <summary>
    /// Members take implicit values counting up from zero in declaration order, so inserting or
    /// reordering entries changes the numbers of the later ones wherever these values are stored or
    /// cast to integers.
    /// </summary>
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
        EventSummaryStyle,
        // Names the server and other parts use.
        DetailReportStyleGray,
        DetailReportStylePink,
        DetailReportStyleHeader,
        LabelStyle_BigText,
        TableCellStyle_Default,
        TableHeaderStyle_Voltage,
        Title2,
        FormatBelarusGOST,
        TableData,
        RowDataLeft,
        RowDataRight,
        NormalStringReducedHeigth,
        UnitRegularFont,
        EXTRA_STYLE_APPLY_TO_ALL_VEXTAS_TABLE,
        EXTRA_STYLE_CHART_HEADER
    }

    /// <summary>
    /// Declared without an access modifier, so it is internal to this assembly.
    /// </summary>
    enum FormatRuleType
    {
        ResultRule
    }

    public enum GraphicElementEnum
    {
        Table,
        Chart
    }
}
