using System;
using System.Diagnostics;
using System.Linq;
using FENROBEX.Data.Common.Log;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.CommonUI.Utils
{
    /// <summary>
    /// Provides utilities to log client UI errors
    /// </summary>
    public static class UILoggerUtils
    {
        /// <summary>
        /// An empty source disables logging. Log writes nothing until ApplyLoggerSettings sets a
        /// non-empty source.
        /// </summary>
        private static string _currentSource = string.Empty;
        private static LogLevel _logLevel = LogLevel.Info;

        /// <summary>
        /// Applies logger settings from the server <paramref name="source"/> and <paramref name="level"/>
        /// </summary>
        /// <param name="source">Which source to use for logging</param>
        /// <param name="level">Maximal log level to apply</param>
        /// <remarks>Until this function is called, no logging will happen</remarks>
        public static void ApplyLoggerSettings(string source, LogLevel level)
        {
            _currentSource = source;
            _logLevel = level;
        }


        /// <summary>
        /// Logs <paramref name="message"/> with current live log level
        /// </summary>
        /// <param name="message">Message to log</param>
        /// <param name="messageLogLevel">Log level of the current log message</param>
        /// <remarks>This function does nothing unless <see cref="ApplyLoggerSettings"/> is called with proper settings</remarks>
        public static void Log(string message, LogLevel messageLogLevel, bool writeToDebugConsole = false)
        {
            // A message is written only when its level is less than or equal to the configured
            // level; messages with higher level values are dropped.
            if (IncludeLogLevel(messageLogLevel) && !string.IsNullOrEmpty(_currentSource))
            {
                // EventLog.WriteEntry can throw, for example when the source cannot be created or
                // the message is too long. Failures are swallowed so that logging never throws
                // into the caller.
                try
                {
                    switch (messageLogLevel)
                    {
                        case LogLevel.Fatal:
                        case LogLevel.Error:
                            // All entries use event ID 1000. Errors use category 1, warnings use
                            // category 2, and informational entries have no category.
                            EventLog.WriteEntry(_currentSource, message, EventLogEntryType.Error, 1000, (short)1);
                            break;
                        case LogLevel.Warning:
                            EventLog.WriteEntry(_currentSource, message, EventLogEntryType.Warning, 1000, (short)2);
                            break;
                        case LogLevel.Info:
                        case LogLevel.Debug:
                        case LogLevel.Trace:
                        case LogLevel.TraceDebug:
                            EventLog.WriteEntry(_currentSource, message, EventLogEntryType.Information, 1000);
                            break;
                        // Levels not listed here write nothing, even if they pass the level
                        // filter.
                        default:
                            break;
                    }                    
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Alias for <see cref="Log(string, LogLevel, bool)"/> with <see cref="LogLevel.Error"/>
        /// </summary>
        public static void LogError(string message, bool writeToDebugConsole = false)
        {
            Log(message, LogLevel.Error, writeToDebugConsole);
        }

        /// <summary>
        /// Logs the exception
        /// </summary>
        /// <param name="ex">Exception to log</param>
        /// <param name="printAsWarning">Indicating if exception is not considered severe, and should be printed as warning only</param>
        /// <remarks>This method does not re-throw the exception on its own, if you want to re-throw it please preceede this call with <c>throw</c> clause</remarks>
        public static void LogException(Exception ex, bool printAsWarning = false)
        {
            // Fatal and Error share the Error entry type. ex must not be null, because
            // ex.ToString() runs outside the try block in Log.
            LogLevel level = printAsWarning ? LogLevel.Warning : LogLevel.Fatal;
            Log(ex.ToString(), level);
        }

        /// <summary>
        /// Checks if <paramref name="messagelogLevel"/> is included within <see cref="_logLevel"/>
        /// </summary>
        /// <param name="messagelogLevel">Message log level</param>
        /// <returns>True if <paramref name="messagelogLevel"/> is less than or equal to <see cref="_logLevel"/></returns>
        private static bool IncludeLogLevel(LogLevel messagelogLevel)
        {
            return messagelogLevel <= _logLevel;
        }
    }

    /// <summary>
    /// Lets a caught exception log itself: ex.LogException() is UILoggerUtils.LogException(ex).
    /// </summary>
    public static class UILoggerExceptionExtensions
    {
        public static void LogException(this Exception ex, bool printAsWarning = false)
        {
            UILoggerUtils.LogException(ex, printAsWarning);
        }
    }
}
