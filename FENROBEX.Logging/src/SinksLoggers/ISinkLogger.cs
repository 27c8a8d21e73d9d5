/*
 * Defines the contract for writing one log entry at a given Serilog level through a logger.
 */
using FENROBEX.Logging.LogEntry;
using Serilog;
using Serilog.Events;

namespace FENROBEX.Logging.SinksLoggers
{
    public interface ISinkLogger
    {
        void WriteToLog(ILogger logger, LogEntryBase infoToLog, LogEventLevel logEventLevel);
    }
}
