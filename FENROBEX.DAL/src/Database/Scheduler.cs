namespace FENROBEX.DAL.Database
{
  /// <summary>
  /// Provides a handle to the Scheduler.
  /// </summary>
  public class Scheduler : DbDALComponent, IScheduler
  {
    /// <param name="Parent">Specifies the parent database.</param>
    protected internal Scheduler(DbDAL Parent)
      : base(Parent)
    {
    }

    #region IScheduler Members

    /// <summary>
    /// A new job store is built on every call, and each one is tied to this handle's parent
    /// database.
    /// </summary>
    public SchedulerJobStore GetJobStore()
    {
      return new SchedulerJobStore(Parent);
    }
    #endregion
  }
}
