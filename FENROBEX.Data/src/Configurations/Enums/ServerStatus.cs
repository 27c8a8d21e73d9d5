/*
 * Byte-backed connection and run states, implicitly numbered from Connected at 0 to
 * RunningWithAlarms at 22.
 */
namespace FENROBEX.Data.Configurations.Enums
{
   public enum ServerStatus : byte
    {
        /// <summary>
        /// Being 0, Connected is also what an unassigned status field reads as.
        /// </summary>
        Connected, 
        NotConnected,
        NoLicense,
        NoDataBase,
        NoAuthorization,
        Stop,
        FailToOpenSession,
        // Names the server and other parts use.
        Running,
        StartFailed,
        IOException,
        MasterServerRun,
        Unreachable,
        Disconnected,
        NoPassword,
        OK,
        LoginFailed,
        closed,
        Down,
        NotInitalized,
        Inalizing,
        Initalized,
        RunningWithErrors,
        RunningWithAlarms
    }
}
