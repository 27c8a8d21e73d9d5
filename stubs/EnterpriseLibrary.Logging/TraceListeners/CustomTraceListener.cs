// Stand-in for Enterprise Library's CustomTraceListener (not served by any registry): base of the
// application's own listeners, which receive each LogEntry through TraceData.
using System.Diagnostics;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;

namespace Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners
{
    public abstract class CustomTraceListener : TraceListener
    {
        public ILogFormatter Formatter { get; set; }
    }
}
