// Stand-in for Prism 4's logging facade (Microsoft.Practices.Prism.Logging), which no registry serves here.
// The client writes its own logger (ApplicationLogger) against this interface.
namespace Microsoft.Practices.Prism.Logging
{
    /// <summary>Kind of a log entry.</summary>
    public enum Category
    {
        Debug,
        Exception,
        Info,
        Warn
    }

    /// <summary>Priority of a log entry.</summary>
    public enum Priority
    {
        None,
        High,
        Medium,
        Low
    }

    /// <summary>Writes a log entry.</summary>
    public interface ILoggerFacade
    {
        void Log(string message, Category category, Priority priority);
    }
}
