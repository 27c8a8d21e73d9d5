namespace Quartz
{
    /// <summary>
    /// <para>
    /// The interface to be implemented by classes that want to provide logic
    /// to be executed in an independent thread.
    /// </para>
    /// </summary>
    public interface IThreadRunnable
    {
        /// <summary>
        /// <para>
        /// Is the 'centerpoint' of <code>IRunnable</code> objects - contains the
        /// code to execute in its thread.
        /// </para>
        /// </summary>
        void Run();
    }
}
