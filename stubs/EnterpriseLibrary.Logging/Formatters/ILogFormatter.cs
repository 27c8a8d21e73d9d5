// Stand-in for Enterprise Library's ILogFormatter (not served by any registry).
namespace Microsoft.Practices.EnterpriseLibrary.Logging.Formatters
{
    public interface ILogFormatter
    {
        string Format(LogEntry log);
    }
}
