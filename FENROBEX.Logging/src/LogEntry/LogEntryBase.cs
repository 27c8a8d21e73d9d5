/*
 * Holds the common fields of one log entry. The constructor stamps the creation time, and sink
 * loggers read these fields when writing.
 */
using FENROBEX.Logging.Enum;
using Serilog.Events;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace FENROBEX.Logging.LogEntry
{
    public class LogEntryBase
    {
        public DateTime Timestamp { get; set; }
        public LogEntryBase()
        {
            // Local time, not UTC, taken when the entry is built.
            this.Timestamp = DateTime.Now;
        }
        public string Message { get; set; }
        public string Layer { get; set; }
        public long? ElapsedMilliseconds { get; set; }
        public Dictionary<string, object> AdditionalInfo { get; set; }
        public Exception Exception { get; set; }
    }
}
