/*
 * Internal transform direction stored as a sign: Forward is 1, Backward is -1.
 */
namespace FENROBEX.Node.MathTools
{
    internal enum FourierDirection
    {
        Forward = 1,
        Backward = -1
    };
}
