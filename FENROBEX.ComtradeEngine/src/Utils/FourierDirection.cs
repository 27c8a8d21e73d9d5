/*
 * Gives Forward and Backward explicit values of 1 and -1, so a direction can be used as a sign.
 */
namespace FENROBEX.ComtradeEngine.Utils
{
    enum FourierDirection
    {
        Forward = 1,
        Backward = -1
    }
}
