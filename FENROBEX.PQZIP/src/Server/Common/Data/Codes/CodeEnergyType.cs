/*
 * Byte codes for active and reactive energy in each direction, plus apparent energy S.
 */
namespace FENROBEX.Server.Common.Data.Codes
{
    public enum CodeEnergyType : byte
    {
        P_IN,
        P_OUT,
        Q_IN,
        Q_OUT,
        S
    }
}
