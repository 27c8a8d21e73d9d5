/*
 * Byte-backed gateway kinds, from Scada at 0 to G6 at 4.
 */
namespace FENROBEX.Mobile.Helpers
{
    public enum GatewayTypeEnum : byte
    {
        Scada = (byte)0,
        G4Fix = (byte)1,
        G4Portable = (byte)2,
        G5 = (byte)3,
        G6 = (byte)4
    }
}
