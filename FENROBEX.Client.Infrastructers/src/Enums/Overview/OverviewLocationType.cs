/*
 * The four corners for placing an overview element, numbered 0–3.
 */
namespace FENROBEX.Client.Infrastructers.Enums.Overview
{
    public enum OverviewLocationType
    {
        TopLeft,TopRight,BottomLeft,BottomRight
    }
}
