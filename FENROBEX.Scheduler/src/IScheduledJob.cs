/*
 * Declares a job contract: configure with a context, execute, interrupt.
 */
namespace FENROBEX.Scheduler
{
  public interface IScheduledJob
  {
    void Configure(JobExecutionContext Context);
    void Execute();
    void Interrupt();
  }
}
