/*
 * Internal enum holding P and S in both letter cases, plus NONE.
 */
namespace FENROBEX.ComtradeEngine.Emuns
{
    enum FactorIdentifierEnum{P,p,S,s,NONE};
}
