/*
 * Five operation priority levels, rising from Idle at zero to VeryHigh.
 */
namespace FENROBEX.Service.Enums
{
    public enum FENROBEXServiceOperationPriorityEnum
    {
        Idle = 0,
        Low = 1,
        Normal = 2,
        High = 3,
        VeryHigh = 4
    }
}
