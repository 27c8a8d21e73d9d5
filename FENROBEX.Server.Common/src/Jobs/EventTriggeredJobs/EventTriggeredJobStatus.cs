/*
 * Values are explicit and not in declaration order: Working is 1, WaitingToRefire 4.
 */
namespace FENROBEX.Server.Common.Jobs.EventTriggeredJobs
{
    public enum EventTriggeredJobStatus
    {
        WaitingToStart = 0,
        WaitingToRefire = 4,
        Recovering = 5,
        Working = 1,
        Finished = 2,
        Error = 3
    }
}
