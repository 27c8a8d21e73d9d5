/*
 * Service lifecycle status values with fixed numbers; the shown service code sets only Stopped,
 * Starting, Running and Stopping, and also checks NoLicense.
 */
using System.Timers;

namespace FENROBEX.Service
{
    public enum FENROBEXServiceStatusEnum
    {
        Stopped = 0,
        Stopping = 1,
        Starting = 2,
        Running = 3,
        /// <summary>
        /// Start treats NoLicense like an already running service and returns without starting
        /// anything.
        /// </summary>
        NoLicense = 4,
        UpgradeNeeded = 5,
        // Names the server and other parts use.
        PauseLicense = 6,
        Run = 7,
        ServiceStopped = 8,
        ServerNotActive = 9,
        ServerNotInitiated = 10,
        LicenseNotFound = 11,
        NoConnectionToDB = 12,
        NotReady = 13,
        Idle = 14,
        Active = 15,
        NotActive = 16,
        LocalProductNotInitiated = 17,
        ClosingService = 18,
        Deactivated = 19,
        Stop = 20,
        Uninstalling = 21,
        Error = 22,
        BadLicence = 23,
        Initialized = 24,
        IsRunning = 25,
        ServiceSync = 26
    }
}
