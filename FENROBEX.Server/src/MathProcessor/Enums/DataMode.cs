/*
 * Chooses standard data or a fill of NaNs, zeros or ones.
 */
namespace FENROBEX.Server.MathProcessor.Enums
{
    public enum DataMode
    {
        StandardData = 0,
        AllNaNs,
        AllZeros,
        AllOnes
    }
}
