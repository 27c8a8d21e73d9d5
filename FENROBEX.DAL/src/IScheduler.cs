using Quartz;
using Quartz.Impl.AdoJobStore;
using FENROBEX.DAL.Database;
using Quartz.Util;

namespace FENROBEX.DAL
{
  /// <summary>
  /// This interface provides the DAL level functionality needed for QUARTZ scheduler information storage + the creation of the JobStore object (Jobs & Triggers storage object)
  /// </summary>
  public interface IScheduler
  {
    /// <summary>
    /// Creates the Quartz job store that holds scheduler jobs and triggers in this storage.
    /// </summary>
    SchedulerJobStore GetJobStore();
  }

}
