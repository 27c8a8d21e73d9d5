/*
 * Picks which harmonics go into a calculation: all, all but the first, one, the fundamental, or
 * user-chosen.
 */
namespace FENROBEX.Server.Common.Data.Codes
{
    public enum CodeHarmonicsInCalculation : byte
    {
        All,
        AllExceptFirstHarmonic,
        SingleHarmonic,
        Fundamental,
        User
    }
}
