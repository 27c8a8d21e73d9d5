/*
 * Byte-backed lifecycle stage codes: Start 0, Stop 1, Destroy 2.
 */
namespace FENROBEX.Mobile.Core
{
    public enum ActivityStatusEnum : byte { Start = (byte)0, Stop = (byte)1, Destroy = (byte)2 }
}
