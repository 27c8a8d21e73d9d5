namespace Quartz
{
    /// <summary>
    /// The interface to be implemented by classes which represent "jobs"
    /// which may be interrupted.
    /// </summary>
    /// <remarks>
    /// In general, interrupting a job should be avoided as it results in
    /// jobs which cannot be re-run without extra care on the part of the
    /// developer.
    /// </remarks>
    public interface IInterruptableJob : IJob
    {
        /// <summary>
        /// Called by the <see cref="IScheduler"/> when a <see cref="IJobDetail" />
        /// has been marked for interruption by Quartz Scheduler client(s).
        /// </summary>
        /// <throws>JobExecutionException</throws>
        void Interrupt();
    }
}
