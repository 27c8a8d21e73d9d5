/*
 * Sends log messages to the debug listeners, with errors reported as assertion failures through
 * Debug.Fail; all three calls are dropped in builds without the DEBUG symbol.
 */
using FENROBEX.PDC.Contracts;
using System.Diagnostics;

namespace FENROBEX.PDC.Loggers
{
    public class DebugLogger : ILogger
    {
        public void LogError(string message)
        {
            Debug.Fail(message);
        }

        public void LogInfo(string message)
        {
            Debug.WriteLine(message);
        }

        public void LogWarning(string message)
        {
            Debug.WriteLine(message);
        }
    }
}
