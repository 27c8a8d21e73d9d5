/*
 * Initialize receives the scheduler; CreateJobRunShell builds a shell from each fired-trigger
 * bundle.
 */
using Quartz.Spi;

namespace Quartz.Core
{
    public interface IJobRunShellFactory
    {
        void Initialize(IScheduler sched);

        JobRunShell CreateJobRunShell(TriggerFiredBundle bndle);
    }
}
