// Stand-in for Enterprise Library's static Logger (not served by any registry). Write sends an entry to
// the trace listeners that the <loggingConfiguration> section of the application configuration names
// for the entry's categories (the defaultCategory when it has none), filtered by each category
// source's switchValue; entries of no configured category go to the notProcessed special source, every
// entry goes to allEvents, and a listener's failure is reported to the errors special source.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    public static class Logger
    {
        private static readonly object _lock = new object();
        private static LogWriter _writer;

        public static void Write(LogEntry log)
        {
            lock (_lock)
            {
                if (_writer == null)
                {
                    LoggingSettings settings = ConfigurationManager.GetSection(LoggingSettings.SectionName) as LoggingSettings;
                    if (settings == null)
                    {
                        throw new ConfigurationErrorsException("The configuration section '" + LoggingSettings.SectionName + "' was not found.");
                    }
                    _writer = new LogWriter(settings);
                }
                _writer.Write(log);
            }
        }

        private class LogSource
        {
            public SourceLevels Level = SourceLevels.All;
            public List<string> Listeners = new List<string>();
        }

        private class LogWriter
        {
            private readonly LoggingSettings _settings;
            private readonly Dictionary<string, LogSource> _categories = new Dictionary<string, LogSource>();
            private readonly Dictionary<string, LogSource> _special = new Dictionary<string, LogSource>();
            private readonly Dictionary<string, ILogFormatter> _formatters = new Dictionary<string, ILogFormatter>();
            private readonly Dictionary<string, TraceListener> _listeners = new Dictionary<string, TraceListener>();

            public LogWriter(LoggingSettings settings)
            {
                _settings = settings;
                foreach (XmlElement add in LoggingSettings.Adds(settings.Root, "categorySources"))
                {
                    _categories[add.GetAttribute("name")] = ReadSource(add);
                }
                XmlElement special = settings.Root["specialSources"];
                if (special != null)
                {
                    foreach (XmlNode node in special.ChildNodes)
                    {
                        if (node is XmlElement)
                        {
                            _special[node.Name] = ReadSource((XmlElement)node);
                        }
                    }
                }
                foreach (XmlElement add in LoggingSettings.Adds(settings.Root, "formatters"))
                {
                    _formatters[add.GetAttribute("name")] = CreateFormatter(add);
                }
            }

            private static LogSource ReadSource(XmlElement element)
            {
                LogSource source = new LogSource();
                if (element.HasAttribute("switchValue"))
                {
                    source.Level = (SourceLevels)Enum.Parse(typeof(SourceLevels), element.GetAttribute("switchValue"), true);
                }
                foreach (XmlElement add in LoggingSettings.Adds(element, "listeners"))
                {
                    source.Listeners.Add(add.GetAttribute("name"));
                }
                return source;
            }

            private static ILogFormatter CreateFormatter(XmlElement add)
            {
                string typeName = add.GetAttribute("type");
                if (typeName.Split(',')[0].Trim().EndsWith("TextFormatter", StringComparison.Ordinal))
                {
                    return new TextFormatter(add.GetAttribute("template"));
                }
                Type type = Type.GetType(typeName, false);
                return type != null && typeof(ILogFormatter).IsAssignableFrom(type) ? (ILogFormatter)Activator.CreateInstance(type) : null;
            }

            private TraceListener Listener(string name)
            {
                TraceListener listener;
                if (!_listeners.TryGetValue(name, out listener))
                {
                    TraceListenerData data = _settings.TraceListeners.FirstOrDefault(l => l.Name == name);
                    if (data == null)
                    {
                        throw new ConfigurationErrorsException("The trace listener '" + name + "' is not configured.");
                    }
                    ILogFormatter formatter = null;
                    if (!string.IsNullOrEmpty(data.Formatter))
                    {
                        _formatters.TryGetValue(data.Formatter, out formatter);
                    }
                    listener = data.CreateListener(formatter);
                    _listeners[name] = listener;
                }
                return listener;
            }

            public void Write(LogEntry log)
            {
                ICollection<string> categories = log.Categories != null && log.Categories.Count > 0
                    ? log.Categories
                    : new List<string> { _settings.DefaultCategory };
                log.Categories = categories;

                var targets = new List<KeyValuePair<string, string>>();
                bool processed = false;
                foreach (string category in categories)
                {
                    LogSource source;
                    if (_categories.TryGetValue(category, out source))
                    {
                        processed = true;
                        if ((source.Level & (SourceLevels)log.Severity) != 0)
                        {
                            targets.AddRange(source.Listeners.Select(l => new KeyValuePair<string, string>(category, l)));
                        }
                    }
                }
                AddSpecial(targets, processed ? null : "notProcessed");
                AddSpecial(targets, "allEvents");

                foreach (var target in targets.GroupBy(t => t.Value).Select(g => g.First()))
                {
                    try
                    {
                        TraceListener listener = Listener(target.Value);
                        listener.TraceData(new TraceEventCache(), target.Key, log.Severity, log.EventId, log);
                        listener.Flush();
                    }
                    catch (Exception e)
                    {
                        ReportError(target.Value, e);
                    }
                }
            }

            private void AddSpecial(List<KeyValuePair<string, string>> targets, string name)
            {
                LogSource source;
                if (name != null && _special.TryGetValue(name, out source))
                {
                    targets.AddRange(source.Listeners.Select(l => new KeyValuePair<string, string>(name, l)));
                }
            }

            private void ReportError(string failedListener, Exception exception)
            {
                LogSource errors;
                if (!_special.TryGetValue("errors", out errors))
                {
                    return;
                }
                LogEntry error = new LogEntry
                {
                    Message = "Trace listener '" + failedListener + "' failed: " + exception,
                    Severity = TraceEventType.Error,
                    Categories = new List<string> { "errors" }
                };
                foreach (string name in errors.Listeners.Where(n => n != failedListener))
                {
                    try
                    {
                        Listener(name).TraceData(new TraceEventCache(), "errors", error.Severity, 0, error);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
