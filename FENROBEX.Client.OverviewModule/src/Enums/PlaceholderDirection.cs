/*
 * Placeholder targets: one of four edges, or All of them together.
 */
namespace FENROBEX.Client.OverviewModule.Enums
{
    public enum PlaceholderDirection
    {
		Top,
		Bottom,
		Left,
		Right,
		All
    }
}
