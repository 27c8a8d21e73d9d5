// Stand-in for Enterprise Library's TextFormatter (not served by any registry): fills the {token}s of a
// template from a LogEntry.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Formatters
{
    public class TextFormatter : ILogFormatter
    {
        public const string DefaultTemplate =
            "Timestamp: {timestamp}{newline}Message: {message}{newline}Category: {category}{newline}" +
            "Severity: {severity}{newline}Machine: {machine}{newline}Extended Properties: {dictionary({key} - {value}{newline})}";

        private static readonly Regex Token = new Regex(@"\{(\w+)(?:\(((?:[^()]|\([^()]*\))*)\))?\}");

        public TextFormatter()
            : this(DefaultTemplate)
        {
        }

        public TextFormatter(string template)
        {
            Template = string.IsNullOrEmpty(template) ? DefaultTemplate : template;
        }

        public string Template { get; private set; }

        public string Format(LogEntry log)
        {
            return Token.Replace(Template, m => Value(log, m.Groups[1].Value, m.Groups[2].Success ? m.Groups[2].Value : null) ?? m.Value);
        }

        private static string Value(LogEntry log, string name, string arg)
        {
            switch (name)
            {
                case "timestamp":
                    return Timestamp(log.TimeStamp, arg);
                case "message":
                    return log.Message;
                case "title":
                    return log.Title;
                case "category":
                    return string.Join(", ", log.Categories ?? new string[0]);
                case "severity":
                    return log.Severity.ToString();
                case "priority":
                    return log.Priority.ToString(CultureInfo.InvariantCulture);
                case "eventid":
                    return log.EventId.ToString(CultureInfo.InvariantCulture);
                case "machine":
                    return Environment.MachineName;
                case "appDomain":
                    return AppDomain.CurrentDomain.FriendlyName;
                case "processId":
                    return Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture);
                case "processName":
                    return Process.GetCurrentProcess().ProcessName;
                case "threadName":
                    return Thread.CurrentThread.Name;
                case "win32ThreadId":
                    return Thread.CurrentThread.ManagedThreadId.ToString(CultureInfo.InvariantCulture);
                case "newline":
                    return Environment.NewLine;
                case "tab":
                    return "\t";
                case "keyvalue":
                    object value;
                    return arg != null && log.ExtendedProperties.TryGetValue(arg, out value) ? Convert.ToString(value) : string.Empty;
                case "dictionary":
                    return string.Concat(log.ExtendedProperties.Select(p =>
                        (arg ?? "{key} - {value}").Replace("{key}", p.Key).Replace("{value}", Convert.ToString(p.Value)).Replace("{newline}", Environment.NewLine)));
                default:
                    return null;
            }
        }

        /// <summary>{timestamp}, {timestamp(format)}, {timestamp(local)} or {timestamp(local:format)}.</summary>
        private static string Timestamp(DateTime utc, string arg)
        {
            DateTime time = utc;
            string format = arg;
            if (arg != null && arg.StartsWith("local", StringComparison.Ordinal))
            {
                time = utc.ToLocalTime();
                format = arg.Length > 6 ? arg.Substring(6) : null;
            }
            return string.IsNullOrEmpty(format) ? time.ToString(CultureInfo.CurrentCulture) : time.ToString(format, CultureInfo.CurrentCulture);
        }
    }
}
