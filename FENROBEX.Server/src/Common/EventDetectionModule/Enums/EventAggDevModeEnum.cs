/*
 * Byte-coded deviation mode, cast directly from the stored aggregation configuration byte.
 */
namespace FENROBEX.Server.Common.EventDetectionModule.Enums
{
    internal enum EventAggDevModeEnum : byte
    {
        MaxDeviation = 0,
        AverageDeviation = 1,
        FirstEventDeviation = 2,
        MinDeviation = 3 
    }
}
