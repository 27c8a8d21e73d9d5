/*
 * Writes each message to the Windows event log under a configured source, prefixed with the
 * application name and tagged with the entry type matching the log level. The shorter constructors
 * chain to the full one, defaulting the source to "Application" and the event ID to 102.
 */
using FENROBEX.PDC.Contracts;
using System.Diagnostics;

namespace FENROBEX.PDC.Loggers
{
    public class SystemLogger 
        : ILogger
    {
        readonly string _applicationName;
        readonly string _sourceName;
        readonly int _eventId;

        public SystemLogger(string applicationName)
            : this(applicationName, "Application")
        { }

        public SystemLogger(string applicationName, string sourceName)
            : this(applicationName, sourceName, 102)
        { }

        public SystemLogger(string applicationName, string sourceName, int eventId)
        {
            _applicationName = applicationName;
            _sourceName = sourceName;
            _eventId = eventId;
        }

        public void LogError(string message)
        {
            // Example: applicationName "PdcHost" and message "lost link" give the entry text
            // "PdcHost: lost link"; the same _eventId is used for all three levels, so only the
            // entry type tells them apart.
            EventLog.WriteEntry(_sourceName, _applicationName + ": " + message, EventLogEntryType.Error, _eventId);
        }

        public void LogInfo(string message)
        {
            EventLog.WriteEntry(_sourceName, _applicationName + ": " + message, EventLogEntryType.Information, _eventId);
        }

        public void LogWarning(string message)
        {
            EventLog.WriteEntry(_sourceName, _applicationName + ": " + message, EventLogEntryType.Warning, _eventId);
        }
    }
}
