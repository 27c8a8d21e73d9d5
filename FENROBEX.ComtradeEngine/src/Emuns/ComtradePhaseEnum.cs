/*
 * Public phase labels, including pairs, N, and both FREQUENCY and FREQ.
 */
namespace FENROBEX.ComtradeEngine.Emuns
{
    public enum ComtradePhaseEnum { A, AN, AB, B, BN, BC, C, CN, CA, N, FREQUENCY, FREQ };
}
