using System.Diagnostics;

namespace FENROBEX.Data.Tasks.Utils
{
    public class TaskLogUtils
    {
        /// <summary>
        /// The static WriteEntry needs this source registered; if it is not, the call tries to
        /// register it, which needs administrative rights.
        /// </summary>
        private const string SOURCE_NAME = "FENROBEX_Task";

        /// <summary>
        /// Writes info message to the event log
        /// </summary>
        public static void WriteInfoMessageToLog(string message)
        {
            EventLog.WriteEntry(SOURCE_NAME, message, EventLogEntryType.Information, 1000);
        }

        /// <summary>
        /// Writes warning message to the event log
        /// </summary>
        public static void WriteWarningMessageToLog(string message)
        {
            // Every level uses event ID 1000; warnings use category 2 and errors category 1.
            EventLog.WriteEntry(SOURCE_NAME, message, EventLogEntryType.Warning, 1000, 2);
        }

        /// <summary>
        /// Writes error message to the event log
        /// </summary>
        public static void WriteErrorMessageToLog(string message)
        {
            EventLog.WriteEntry(SOURCE_NAME, message, EventLogEntryType.Error, 1000, 1);
        }
    }
}
