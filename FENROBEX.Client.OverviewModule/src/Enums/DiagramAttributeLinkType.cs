/*
 * Tells whether a diagram attribute link targets an entity or a table cell.
 */
namespace FENROBEX.Client.OverviewModule.Enums
{
    public enum DiagramAttributeLinkType
    {
        Entity,
        TableCell
    }
}
