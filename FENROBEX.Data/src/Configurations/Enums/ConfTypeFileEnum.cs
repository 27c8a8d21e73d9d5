/*
 * Byte codes 1 to 4 name configuration file kinds; zero matches no member.
 */
namespace FENROBEX.Data.Configurations.Enums
{
    public enum ConfTypeFileEnum : byte
    {
        General = 1,
        DNP = 2,
        CONF61850 = 3,
        MODBUS = 4
    }
}
