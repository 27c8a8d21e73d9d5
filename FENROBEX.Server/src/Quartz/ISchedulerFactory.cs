using System.Collections.Generic;

namespace Quartz
{
    /// <summary>
    /// An interface for classes whose instances can produce <see cref="IScheduler" />
    /// instances.
    /// </summary>
    public interface ISchedulerFactory
    {
        /// <summary>
        /// GetScheduler(schedName) looks a scheduler up by name; the parameterless form returns
        /// this factory's own scheduler.
        /// </summary>
        ICollection<IScheduler> AllSchedulers { get; }

        /// <throws>  SchedulerException  </throws>
        /// <summary>  If there is a problem with the underlying <see cref="IScheduler" />.
        /// </summary>
        IScheduler GetScheduler();

        /// <throws>  SchedulerException  </throws>
        /// <summary>  If there is a problem with the underlying <see cref="IScheduler" />.
        /// </summary>
        IScheduler GetScheduler(string schedName);
    }
}
