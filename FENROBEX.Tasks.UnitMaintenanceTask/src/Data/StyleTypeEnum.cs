/*
 * Names the visual styles of a report table: alternating row shading, header, pass and fail result
 * cells, and titles.
 */
namespace FENROBEX.Tasks.UnitMaintenanceTask.Data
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
    }
}
