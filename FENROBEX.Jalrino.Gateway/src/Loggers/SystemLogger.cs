/*
 * Writes messages to the Windows event log under a chosen source, with the application name in
 * brackets before each message. The three methods differ only in the entry type (error,
 * information or warning), and all use one event id fixed at construction. The shorter
 * constructors chain to the full one, so the source defaults to "Application" and the event id to
 * 102.
 */
using System.Diagnostics;

using FENROBEX.Jalrino.Gateway.Contracts;

namespace FENROBEX.Jalrino.Gateway.Loggers
{
    internal class SystemLogger<T> : ILogger<T>
    {
        private readonly string _applicationName;
        private readonly string _sourceName;
        private readonly int _eventId;

        public SystemLogger(string applicationName) : this(applicationName, "Application")
        { }

        public SystemLogger(string applicationName, string sourceName) : this(applicationName, sourceName, 102)
        { }

        /// <summary>
        /// No argument is checked, so null or empty names pass straight into every entry.
        /// </summary>
        public SystemLogger(string applicationName, string sourceName, int eventId)
        {
            _applicationName = applicationName;
            _sourceName = sourceName;
            _eventId = eventId;
        }

        public void LogError(string message)
        {
            EventLog.WriteEntry(_sourceName, $"[{_applicationName}]: {message}", EventLogEntryType.Error, _eventId);
        }

        public void LogInfo(string message)
        {
            EventLog.WriteEntry(_sourceName, $"[{_applicationName}]: {message}", EventLogEntryType.Information, _eventId);
        }

        public void LogWarning(string message)
        {
            EventLog.WriteEntry(_sourceName, $"[{_applicationName}]: {message}", EventLogEntryType.Warning, _eventId);
        }
    }
}
