/*
 * Event categories, where None comes last with the value 4.
 */
namespace FENROBEX.CommonUI.Enums
{
    public enum EventType
    {
        PQ, System, IO, Custom, None
    }
}
