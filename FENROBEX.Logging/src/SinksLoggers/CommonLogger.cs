/*
 * Writes an entry as one structured Serilog event. The exception is passed separately and cleared
 * on the entry, a null Layer becomes empty, and the entry is destructured under a property named
 * from its layer.
 */
using FENROBEX.Logging.LogEntry;
using Serilog;
using Serilog.Events;

namespace FENROBEX.Logging.SinksLoggers
{
    internal class CommonLogger : ISinkLogger
    {
        public void WriteToLog(ILogger logger, LogEntryBase infoToLog, LogEventLevel logEventLevel)
        {
            var ex = infoToLog.Exception;
            infoToLog.Exception = null;
            var logCategory = infoToLog.Layer = infoToLog.Layer == null ? string.Empty : infoToLog.Layer;
            // Layer "Job" gives the template "{@Job_}"; an empty layer gives "{@_}".
            logger.Write(logEventLevel, ex, "{@" + logCategory + "_}", infoToLog);
        }
    }
}
