/*
 * State of a digital channel: NotExist (0), Off, On, or OnOff (3).
 */
namespace FENROBEX.Server.Common.Data.Codes
{
    public enum DigitalStatus : byte
    {
        NotExist = 0,
        Off = 1,
        On = 2,
        OnOff = 3
    }
}
