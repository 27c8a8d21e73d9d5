/*
 * Byte-backed enum in which NotNormalState is 0 and NormalState is 1.
 */
namespace FENROBEX.ComtradeEngine.Emuns
{
    enum StateStatus : byte { NotNormalState, NormalState}
}
