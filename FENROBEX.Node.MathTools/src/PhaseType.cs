/*
 * Phase categories with explicit values: Base is 0, Delta is 1, Power is 2 and Triple is 3.
 */
namespace FENROBEX.Node.MathTools
{
    public enum PhaseType {Base = 0, Delta = 1, Power = 2, Triple = 3 };
}
