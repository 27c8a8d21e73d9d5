/*
 * Writes text to the Windows Application event log under one fixed event ID, with Error as the
 * default entry type. The exception overloads add only the first inner exception's message, not
 * any deeper ones.
 */
using System;
using System.Diagnostics;

namespace FENROBEX.LINAX.PQ5000.Gateway.Log
{
    public static class AppEventLog
    {
        /// <summary>
        /// Every overload writes its entries with this ID.
        /// </summary>
        private const int EVENT_ID = 1024;

        public static void WriteToLog(System.String message, EventLogEntryType eventLogEntry = EventLogEntryType.Error)
        {
            EventLog.WriteEntry("Application", message, eventLogEntry, EVENT_ID);
        }

        public static void WriteToLog(System.Exception ex, EventLogEntryType eventLogEntry = EventLogEntryType.Error)
        {
            var message = ex.Message;
            if (ex.InnerException != null)
            {
                message += " Inner Exception: " + ex.InnerException.Message;
            }
            EventLog.WriteEntry("Application", message, eventLogEntry, EVENT_ID);
        }

        public static void WriteToLog(System.Exception ex, System.String message, EventLogEntryType eventLogEntry = EventLogEntryType.Error)
        {
            var innerMessage = ex.Message;
            if (ex.InnerException != null)
            {
                innerMessage += " Inner Exception: " + ex.InnerException.Message;
            }

            // The caller's message comes first and the exception text follows on a new line, e.g.
            // "Save failed", then "Timeout Inner Exception: Refused".
            var resultMessage = message + Environment.NewLine + innerMessage;

            EventLog.WriteEntry("Application", resultMessage, eventLogEntry, EVENT_ID);
        }
    }
}
