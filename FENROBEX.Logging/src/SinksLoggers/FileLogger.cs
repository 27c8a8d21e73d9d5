/*
 * Turns an entry into one CSV-safe line for file sinks. Commas in every field become spaces, and
 * line breaks become literal escape text, so each event stays on one line with a fixed column
 * count. The five fields go out through a comma-separated message template. Behind the timestamp
 * and level that the code-built output template adds, they form the row described by the
 * SerilogFileHooks header.
 */
using FENROBEX.Logging.LogEntry;
using Serilog;
using Serilog.Events;
using System;
using System.Text;

namespace FENROBEX.Logging.SinksLoggers
{
    internal class FileLogger : ISinkLogger
    {
        public void WriteToLog(ILogger logger, LogEntryBase infoToLog, LogEventLevel logEventLevel)
        {
            string message = infoToLog.Message;
            string exception;
            if (infoToLog.Exception != null)
            {
                // CRLF is replaced before LF so it becomes one escaped \r\n pair rather than a
                // stray carriage return followed by \n.
                exception = ReplaceComma((infoToLog.Exception).ToString().Replace("\r\n", @"\r\n").Replace("\n", @"\n"));
            }
            else
            {
                exception = "";
            }
            if (message != null)
            {
                message = ReplaceComma((message).ToString().Replace("\r\n", @"\r\n").Replace("\n", @"\n"));
            }
            else
            {
                message = "";
            }

            string additionalInfo = "";
            
            if (infoToLog.AdditionalInfo != null)
            {
                var sb = new StringBuilder();
                foreach (var kvPair in infoToLog.AdditionalInfo)
                {
                    // A null value in AdditionalInfo becomes an empty string here.
                    var value = ReplaceComma(Convert.ToString((object)kvPair.Value).Replace("\n", @"\r\n"));
                    // Both line-break forms end as literal \r\n text. An LF becomes \r\n, and a
                    // CRLF first becomes a real carriage return followed by \r\n, which this step
                    // collapses into a single \r\n.
                    value = value.Replace("\r\\r\\n", @"\r\n");
                    // All pairs share one column, e.g. "Key: Id Value: 5  ; ".
                    sb.Append("Key: " + kvPair.Key + " Value: " + value + "  ; ");
                }
                additionalInfo = sb.ToString();
            }

            var logLayer = infoToLog.Layer == null ? string.Empty : ReplaceComma(infoToLog.Layer);
            var elapsedTime = infoToLog.ElapsedMilliseconds == null ? string.Empty : ReplaceComma(infoToLog.ElapsedMilliseconds.ToString());

            // The order follows the header after Timestamp and Level: Message, Layer,
            // ElapsedMilliseconds, AdditionalInfo, Exception.
            logger.Write(logEventLevel, "{Message},{Layer},{ElapsedMilliseconds},{AdditionalInfo},{Exception}", message, logLayer, elapsedTime, additionalInfo, exception);
        }

        /// <summary>
        /// Spaces replace commas so no field can add an extra CSV column.
        /// </summary>
        private string ReplaceComma(string oldString)
        {
            return oldString.Replace(",", " ");
        }
    }
}
