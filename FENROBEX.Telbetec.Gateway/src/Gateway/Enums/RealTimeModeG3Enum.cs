/*
 * Lists three real-time modes: both cycle and one-second, or either alone.
 */
namespace FENROBEX.Telbetec.Gateway.Enums
{
    public enum RealTimeModeG3Enum
    {
        CycleAnd1sec, CycleOnly, OneSecOnly
    }

}
