using System.Timers;

namespace FENROBEX.Service
{
    /// <summary>
    /// Stored values cast to int keep these numbers.
    /// </summary>
    public enum FENROBEXServiceStatusEnum
    {
        Stopped = 0,
        Stopping = 1,
        Starting = 2,
        Running = 3,
        NoLicense = 4,
        UpgradeNeeded = 5
    }
}
