/*
 * Three push session kinds, numbered implicitly 0 to 2 in order.
 */
namespace FENROBEX.Mobile.Core.Enums
{
    public enum PushSessionTypeEnum
    {
        AddOrDeleteCompPush,
        PQEventPush,
        SystemEventPush
    }
}
