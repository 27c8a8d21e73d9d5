namespace Quartz
{
    /// <summary>
    /// The interface to be implemented by classes which represent a 'job' to be 
    /// performed.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Instances of this interface must have a <b>public</b> no-argument 
    /// constructor.
    /// </para>
    /// </remarks>     
    public interface IJob
    {
        /// <summary>
        /// Called by the <see cref="IScheduler" /> when a <see cref="ITrigger" />
        /// fires that is associated with the <code>IJob</code>.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The implementation may wish to set a 
        /// result object on the JobExecutionContext before this method exits.  The
        /// result itself is meaningless to Quartz, but may be informative to
        /// <code>JobListeners</code> or
        /// <code>TriggerListeners</code> that are watching the job's 
        /// execution.
        /// </para>
        /// </remarks>
        /// <param name="context">
        /// The execution context. 
        /// </param>
        void Execute(IJobExecutionContext context);
    }
}
