/*
 * Two compliance calculation modes with explicit values: RealTime 0, OnData 1.
 */
namespace FENROBEX.Server.Managers.Compliance
{
    public enum ComplianceCalculationEnum
    {
        RealTime = 0,
        OnData = 1
    }

}
