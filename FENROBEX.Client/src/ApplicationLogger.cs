/*
 * Implements Prism's logger interface by writing to the Windows event log under the source
 * "Application". Each Prism category is tied to a LogLevel, and a message is written only when
 * that level passes the workspace's DebugLogLevel. The constructor applies logger settings for the
 * same source through UILoggerUtils and ignores any failure.
 */
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Log;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers.Data;
using System;
using System.Diagnostics;

namespace FENROBEX.Client
{
    public class ApplicationLogger : ILoggerFacade
    {
        #region Fields

        private const string SOURCE_NAME = "Application";

        #endregion Fields

        #region Constructors

        public ApplicationLogger()
        {
            try
            {
                FENROBEX.CommonUI.Utils.UILoggerUtils.ApplyLoggerSettings(SOURCE_NAME, FENROBEXClientWorkspace.Instance.DebugLogLevel);
            }
            catch (Exception)
            {
            }
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Debug maps to LogLevel.Debug, Exception to Fatal, Info to Trace and Warn to
        /// TraceVerbose. Each is written with event id 1000, and Debug, Exception and Warn carry
        /// category numbers 0, 1 and 2. Any other category writes nothing.
        /// </summary>
        public void Log(string message, Category category, Priority priority)
        {
            try
            {
                switch (category)
                {
                    case Microsoft.Practices.Prism.Logging.Category.Debug:
                        if (this.IncludeLogLevel(LogLevel.Debug))
                        {
                            EventLog.WriteEntry(SOURCE_NAME, message, EventLogEntryType.Information, 1000, 0);
                        }
                        break;
                    case Microsoft.Practices.Prism.Logging.Category.Exception:
                        if (this.IncludeLogLevel(LogLevel.Fatal))
                        {
                            EventLog.WriteEntry(SOURCE_NAME, message, EventLogEntryType.Error, 1000, 1);
                        }
                        break;
                    case Microsoft.Practices.Prism.Logging.Category.Info:
                        if (this.IncludeLogLevel(LogLevel.Trace))
                        {
                            EventLog.WriteEntry(SOURCE_NAME, message, EventLogEntryType.Information, 1000);
                        }
                        break;
                    case Microsoft.Practices.Prism.Logging.Category.Warn:
                        if (this.IncludeLogLevel(LogLevel.TraceVerbose))
                        {
                            EventLog.WriteEntry(SOURCE_NAME, message, EventLogEntryType.Warning, 1000, 2);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // A failed event log write is reported through Trace, so logging never throws to
                // the caller.
                Trace.TraceError(ex.Message);
            }
        }

        /// <summary>
        /// A message passes when its level's enum value is at or below the configured one. For
        /// example, with DebugLogLevel set to LogLevel.Fatal, Exception entries are written and any
        /// level with a larger value is dropped.
        /// </summary>
        private bool IncludeLogLevel(LogLevel messagelogLevel)
        {
            return messagelogLevel <= FENROBEXClientWorkspace.Instance.DebugLogLevel;
        }

        #endregion Methods
    }
}
