/*
 * Builds Enterprise Library log entries for one named component and writes them through the static
 * Logger. The shorter Report overloads pass null tags or a null exception on to the five-argument
 * overload. That overload maps the level to a severity, adds tags as categories and adds the
 * exception as an extended property. Failures while building or writing the entry are swallowed,
 * so Report does not throw to its caller. DummyLog, returned by GetDummyLogInstance, overrides the
 * overloads with empty bodies, so its reports write nothing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using System.Diagnostics;

namespace FENROBEX.Logger
{
    public class SolsaVelLog
    {
        private const string SYSTEM_NAME = "system";
        private string _PhysicalName;
        private string _DisplayName;

        public SolsaVelLog(string PhysicalName)
        {
            _PhysicalName = PhysicalName;

            string temp;
            try
            {
                // Takes the four characters after the first underscore: "ABC_12345" gives
                // "FENROBEX[1234]". With no underscore IndexOf is -1, so the first four characters
                // are used. If fewer than four remain, or the name is null, the catch falls back
                // to the whole name.
                temp = PhysicalName.Substring(
                    PhysicalName.IndexOf('_') + 1, 4);
            }
            catch
            {
                temp = PhysicalName;
            }
            _DisplayName = "FENROBEX[" + temp + "]";
        }

        /// <summary>
        /// Leaves both names null; DummyLog's constructor calls this one and then sets its own
        /// names.
        /// </summary>
        internal SolsaVelLog()
        {
        }

        public virtual void Report(LogType Type, string Message, string UserName = SYSTEM_NAME)
        {
            this.Report(Type, Message, null, null, UserName);
        }

        public virtual void Report(LogType Type, string Message, ICollection<LogTag> Tags, string UserName = SYSTEM_NAME)
        {
            this.Report(Type, Message, Tags, null, UserName);
        }

        public virtual void Report(LogType Type, string Message, Exception Ex, string UserName = SYSTEM_NAME)
        {
            this.Report(Type, Message, null, Ex, UserName);
        }

        public virtual void Report(LogType Type, string Message, ICollection<LogTag> Tags, Exception Ex, string UserName = SYSTEM_NAME)
        {
            if (string.IsNullOrEmpty(UserName))
            {
                UserName = SYSTEM_NAME;
            }

            LogEntry entry = null;
            try
            {
                entry = new LogEntry();
                entry.Message = Message;
                entry.ExtendedProperties.Add("Component", _PhysicalName);
                entry.ExtendedProperties.Add("UserName", UserName);


                // Only Debug through Fatal map to a severity. Any other value throws here and the
                // catch below swallows it. The entry is still written with its message, component
                // and user name, but with LogEntry's default severity and no categories or
                // exception.
                switch (Type)
                {
                    case LogType.Debug:
                        entry.Severity = TraceEventType.Verbose;
                        break;
                    case LogType.Info:
                        entry.Severity = TraceEventType.Information;
                        break;
                    case LogType.Warning:
                        entry.Severity = TraceEventType.Warning;
                        break;
                    case LogType.Error:
                        entry.Severity = TraceEventType.Error;
                        break;
                    case LogType.Fatal:
                        entry.Severity = TraceEventType.Critical;
                        break;
                    default:
                        throw new NotSupportedException();
                }

                if (Tags != null && Tags.Count > 0)
                {
                    List<string> list = new List<string>(Tags.Count);
                    foreach (LogTag Tag in Tags)
                    {
                        list.Add(Tag.ToString());
                    }
                    entry.Categories = list;
                }

                if (Ex != null)
                {
                    entry.ExtendedProperties.Add("Exception", Ex);
                }
            }
            catch (Exception) { }

            try
            {
                Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write(entry);
            }
            catch (Exception) { }
        }

        public static SolsaVelLog GetDummyLogInstance()
        {
            return new DummyLog();
        }

        public static ICollection<LogTag> TagList(params LogTag[] Tags)
        {
            List<LogTag> list = new List<LogTag>();
            foreach (LogTag Tag in Tags)
            {
                list.Add(Tag);
            }
            return list;
        }

        /// <summary>
        /// Report(Type, Message, Ex, UserName) is not overridden here, but it calls the
        /// five-argument overload, which is, so it also writes nothing.
        /// </summary>
        public class DummyLog : SolsaVelLog
        {
            internal DummyLog()
            {
                _PhysicalName = "DummyLog";
                _DisplayName = "DummyLog";
            }

            public override void Report(LogType Type, string Message, string UserName = SYSTEM_NAME)
            {
            }

            public override void Report(LogType Type, string Message, ICollection<LogTag> Tags, string UserName = SYSTEM_NAME)
            {
            }

            public override void Report(LogType Type, string Message, ICollection<LogTag> Tags, Exception Ex, string UserName = SYSTEM_NAME)
            {
            }
        }
    }
}
