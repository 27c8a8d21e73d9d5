/*
 * Declares setup from a JobExecutionContext, a parameterless run and an interrupt.
 */
namespace FENROBEX.Server.Common.Jobs.EventTriggeredJobs
{
    public interface IEventTriggeredJob
    {
        void Configure(JobExecutionContext Context);

        void Execute();

        void Interrupt();
    }
}
