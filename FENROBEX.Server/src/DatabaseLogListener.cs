/*
 * Stores Enterprise Library log entries in the server database through a DAL that is handed in
 * once through a static setter and shared by every listener instance. TraceData reads the optional
 * Component and UserName extended properties, maps the entry's severity to a LogType and passes
 * the result to the DAL's InsertLog. Plain Write and WriteLine text is sent to
 * System.Diagnostics.Trace instead.
 */
using FENROBEX.Server.DAL;
using FENROBEX.Logger;
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;

namespace FENROBEX.Server
{
    [ConfigurationElementType(typeof(CustomTraceListenerData))]
    public class DatabaseLogListener : CustomTraceListener
    {
        /// <summary>
        /// Static, so one DAL serves all listener instances; until SetServerDAL runs, TraceData
        /// silently drops every entry.
        /// </summary>
        static IServerDAL _ServerDAL;

        public static void SetServerDAL(IServerDAL DAL)
        {
            _ServerDAL = DAL;
        }

        public override void TraceData(System.Diagnostics.TraceEventCache eventCache, string source, System.Diagnostics.TraceEventType eventType, int id, object data)
        {
            if (_ServerDAL == null) return;
            // Trace data that is not a LogEntry is ignored, since only LogEntry carries the
            // message, timestamp and categories stored.
            var entry = data as Microsoft.Practices.EnterpriseLibrary.Logging.LogEntry;
            if (entry == null) return;
            string comp = "DEFAULT_COMPONENT";
            object tmp;
            // The cast throws InvalidCastException if the property exists but holds a non-string
            // value.
            if (entry.ExtendedProperties.TryGetValue("Component", out tmp)) comp = (string)tmp;
            string user = string.Empty;
            if (entry.ExtendedProperties.TryGetValue("UserName", out tmp)) user = (string)tmp;

            // Every branch of the switch reassigns this, e.g. Critical becomes Fatal, Verbose
            // becomes Off, and other event types such as Start or Stop fall to the default, Fatal.
            LogType loglevel = LogType.Fatal;
            switch (entry.Severity)
            {
                case System.Diagnostics.TraceEventType.Information:
                    loglevel = LogType.Info;
                    break;
                case System.Diagnostics.TraceEventType.Warning:
                    loglevel = LogType.Warning;
                    break;
                case System.Diagnostics.TraceEventType.Error:
                    loglevel = LogType.Error;
                    break;
                case System.Diagnostics.TraceEventType.Critical:
                    loglevel = LogType.Fatal;
                    break;
                case System.Diagnostics.TraceEventType.Verbose:
                    loglevel = LogType.Off;
                    break;
                default:
                    loglevel = LogType.Fatal;
                    break;
            }

            _ServerDAL.Logs.InsertLog(user, entry.Message, entry.TimeStamp, comp, loglevel, entry.Categories);
        }

        public override void Write(string message)
        {
            System.Diagnostics.Trace.Write(message);
        }

        public override void WriteLine(string message)
        {
            System.Diagnostics.Trace.WriteLine(message);
        }
    }
}
