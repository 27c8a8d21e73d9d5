// Stand-in for Enterprise Library's trace listener configuration data (not served by any registry):
// one <add> element of <listeners>, its class chosen by the listenerDataType attribute.
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Configuration
{
    public class TraceListenerData
    {
        private LoggingSettings _owner;
        private XmlElement _element;

        internal static TraceListenerData Create(LoggingSettings owner, XmlElement element)
        {
            // Only the type name counts: the version and key of the original assembly are not ours.
            string dataType = element.GetAttribute("listenerDataType").Split(',')[0].Trim();
            Type type = typeof(TraceListenerData).Assembly.GetType(dataType, false);
            if (type == null || !typeof(TraceListenerData).IsAssignableFrom(type))
            {
                type = element.HasAttribute("type") ? typeof(CustomTraceListenerData) : typeof(TraceListenerData);
            }
            TraceListenerData data = (TraceListenerData)Activator.CreateInstance(type);
            data._owner = owner;
            data._element = element;
            return data;
        }

        public string Name
        {
            get { return this["name"]; }
        }

        public string Formatter
        {
            get { return this["formatter"]; }
        }

        internal XmlElement Element
        {
            get { return _element; }
        }

        protected string this[string attribute]
        {
            get { return _element.GetAttribute(attribute); }
            set
            {
                _element.SetAttribute(attribute, value);
                _owner.MarkModified();
            }
        }

        /// <summary>A relative file name is taken from the application's base folder.</summary>
        protected string RootedFileName(string fileName)
        {
            fileName = Environment.ExpandEnvironmentVariables(fileName ?? string.Empty);
            return Path.IsPathRooted(fileName) ? fileName : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
        }

        internal virtual TraceListener CreateListener(ILogFormatter formatter)
        {
            throw new NotSupportedException("Trace listener '" + Name + "' has no listener type this logging library knows.");
        }
    }

    public class CustomTraceListenerData : TraceListenerData
    {
        private static readonly string[] OwnAttributes = { "name", "type", "listenerDataType", "formatter", "traceOutputOptions", "filter", "initializeData" };

        public string Type
        {
            get { return this["type"]; }
        }

        internal override TraceListener CreateListener(ILogFormatter formatter)
        {
            Type type = System.Type.GetType(Type, true);
            string initializeData = this["initializeData"];
            TraceListener listener = string.IsNullOrEmpty(initializeData)
                ? (TraceListener)Activator.CreateInstance(type)
                : (TraceListener)Activator.CreateInstance(type, initializeData);
            listener.Name = Name;

            CustomTraceListener custom = listener as CustomTraceListener;
            if (custom != null)
            {
                custom.Formatter = formatter;
            }
            foreach (XmlAttribute attribute in Element.Attributes)
            {
                if (Array.IndexOf(OwnAttributes, attribute.Name) < 0)
                {
                    listener.Attributes[attribute.Name] = attribute.Value;
                }
            }
            return listener;
        }
    }

    public class FlatFileTraceListenerData : TraceListenerData
    {
        public string FileName
        {
            get { return this["fileName"]; }
            set { this["fileName"] = value; }
        }

        public string Header
        {
            get { return this["header"]; }
        }

        public string Footer
        {
            get { return this["footer"]; }
        }

        internal override TraceListener CreateListener(ILogFormatter formatter)
        {
            return new FlatFileTraceListener(RootedFileName(FileName), Header, Footer, formatter) { Name = Name };
        }
    }

    public class RollingFlatFileTraceListenerData : FlatFileTraceListenerData
    {
        public int RollSizeKB
        {
            get
            {
                int size;
                return int.TryParse(this["rollSizeKB"], out size) ? size : 0;
            }
        }

        public string TimeStampPattern
        {
            get { return this["timeStampPattern"]; }
        }

        internal override TraceListener CreateListener(ILogFormatter formatter)
        {
            return new RollingFlatFileTraceListener(RootedFileName(FileName), Header, Footer, formatter, RollSizeKB, TimeStampPattern) { Name = Name };
        }
    }

    public class XmlTraceListenerData : TraceListenerData
    {
        public string FileName
        {
            get { return this["fileName"]; }
            set { this["fileName"] = value; }
        }

        internal override TraceListener CreateListener(ILogFormatter formatter)
        {
            return new XmlTraceListener(RootedFileName(FileName)) { Name = Name };
        }
    }
}
