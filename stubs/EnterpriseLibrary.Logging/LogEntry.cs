// Stand-in for Microsoft.Practices.EnterpriseLibrary.Logging.LogEntry (Enterprise Library is not served by
// any registry): the entry that Logger.Write hands to the configured trace listeners.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    public class LogEntry
    {
        public LogEntry()
        {
            Message = string.Empty;
            Title = string.Empty;
            Categories = new List<string>();
            Severity = TraceEventType.Information;
            Priority = -1;
            TimeStamp = DateTime.UtcNow;
            ExtendedProperties = new Dictionary<string, object>();
        }

        public string Message { get; set; }

        public string Title { get; set; }

        public ICollection<string> Categories { get; set; }

        public TraceEventType Severity { get; set; }

        public int Priority { get; set; }

        public int EventId { get; set; }

        /// <summary>UTC time the entry was made.</summary>
        public DateTime TimeStamp { get; set; }

        public IDictionary<string, object> ExtendedProperties { get; set; }

        public override string ToString()
        {
            return new TextFormatter().Format(this);
        }
    }
}
