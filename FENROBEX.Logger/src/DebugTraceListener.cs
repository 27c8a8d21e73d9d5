/*
 * Writes Enterprise Library log entries to System.Diagnostics.Trace, and starts each line with a
 * short component code taken from the entry's "Component" property. TraceData formats the entry,
 * through the configured formatter when one is set. If the entry carries an "Exception" property,
 * it then writes a block of lines tagged "[FENROBEXEx code]". That block holds the stack trace one
 * frame per line and the message of each exception in the inner-exception chain. Every line goes
 * through WriteLine, which forwards to Trace.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using System.Diagnostics;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;
using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;

namespace FENROBEX.Logger
{
    /// <summary>
    /// Custom Trace Listener to write any FENROBEX Exceptions from the logger to Trace output.
    /// </summary>
    [ConfigurationElementType(typeof(CustomTraceListenerData))]
    public class DebugTraceListener : CustomTraceListener
    {
        /// <summary>
        /// Stack traces are split on CRLF, and RemoveEmptyEntries drops any blank lines between
        /// frames.
        /// </summary>
        private static string[] STACK_LINE_SEPERATOR = { "\r\n" };
        private static char[] COMPONENT_NAME_SEPERATOR = { '_' };   
        

        public DebugTraceListener()
            : base()
		{
            // Trace.AutoFlush is process-wide, so after this every line written through Trace by
            // any code is flushed to all registered trace listeners at once, not only by this
            // listener.
            Trace.AutoFlush = true;
		}

        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            LogEntry log = data as LogEntry;
            // Only LogEntry payloads are written; any other data passed to this listener is
            // ignored without output.
            if (log == null)
            {
                return;
            }

            string physComponentName = string.Empty;
            string displayComponentName = string.Empty;
            // Write Message to Trace
            
            object comp;
            if (log.ExtendedProperties.TryGetValue("Component", out comp))
            {
                // make a smaller string
                // RTVDB_4XXX
                physComponentName = (string)comp;
                string[] temp = physComponentName.Split(COMPONENT_NAME_SEPERATOR);
                // The code is the first four characters of the second underscore-separated part:
                // "ABC_12345_X" gives "1234" and "ABC_12" gives "12". A name with no underscore
                // leaves the code empty, so each line starts with a space.
                if (temp.Length >= 2)
                {
                    displayComponentName = temp[1].Length >= 4 ? temp[1].Substring(0, 4) : temp[1];
                }
            }

            if (this.Formatter != null)
            {
                this.WriteLine(displayComponentName + " " + this.Formatter.Format(log));
            }
            else
            {
                this.WriteLine(displayComponentName + " " + data.ToString());
            }

            // Write out exception to Trace
            object o;
            if (log.ExtendedProperties.TryGetValue("Exception", out o))
            {
                Exception ex = o as Exception;
                this.WriteLine("[FENROBEXEx " + displayComponentName + "] Exception details");
                this.WriteLine("[FENROBEXEx " + displayComponentName + "] -----------------");

                // Write Exception Stack Trace
                if (!string.IsNullOrEmpty(ex.StackTrace))
                {
                    this.WriteLine("[FENROBEXEx " + displayComponentName + "] Exception stack trace");
                    // Each stack frame goes on its own prefixed line so it can be found by the
                    // "[FENROBEXEx" marker.
                    string[] stackMessages =
                        ex.StackTrace.Split(STACK_LINE_SEPERATOR,
                        StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < stackMessages.Length; i++)
                    {
                        this.WriteLine("[FENROBEXEx " + displayComponentName + "] -- " + stackMessages[i]);
                    }
                }

                // Write messages In the Exception
                this.WriteLine("[FENROBEXEx " + displayComponentName + "] Exception messages");

                // Walks the inner-exception chain outermost first, one line per message, until
                // InnerException is null.
                while (ex != null)
                {
                    this.WriteLine("[FENROBEXEx " + displayComponentName + "] -- " + ex.Message);
                    ex = ex.InnerException;
                }
            }
        }

        public override void Write(string message)
        {
            Trace.Write(message);
        }


        public override void WriteLine(string message)
        {
            Trace.WriteLine(message);
        }
    }
}
