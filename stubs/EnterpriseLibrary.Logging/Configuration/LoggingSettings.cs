// Stand-in for Enterprise Library's LoggingSettings (not served by any registry): the
// <loggingConfiguration> section of an application configuration file, read as the library writes it
// (listeners, formatters, categorySources, specialSources) and saved back with Configuration.Save().
using System.Collections.Generic;
using System.Configuration;
using System.Xml;

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Configuration
{
    public class LoggingSettings : ConfigurationSection
    {
        public const string SectionName = "loggingConfiguration";

        private XmlDocument _document;
        private List<TraceListenerData> _traceListeners = new List<TraceListenerData>();

        public List<TraceListenerData> TraceListeners
        {
            get { return _traceListeners; }
        }

        public string DefaultCategory
        {
            get { return Root == null ? string.Empty : Root.GetAttribute("defaultCategory"); }
        }

        internal XmlElement Root
        {
            get { return _document == null ? null : _document.DocumentElement; }
        }

        [ConfigurationProperty("name")]
        public string Name
        {
            get { return (string)base["name"]; }
            set { base["name"] = value; }
        }

        /// <summary>
        /// The section's XML is kept here rather than in configuration properties, so a change is
        /// made known to Configuration.Save by setting a property.
        /// </summary>
        internal void MarkModified()
        {
            Name = Root.GetAttribute("name");
        }

        protected override void DeserializeSection(XmlReader reader)
        {
            _document = new XmlDocument { PreserveWhitespace = true };
            reader.MoveToContent();
            _document.LoadXml(reader.ReadOuterXml());

            _traceListeners = new List<TraceListenerData>();
            foreach (XmlElement add in Adds(Root, "listeners"))
            {
                _traceListeners.Add(TraceListenerData.Create(this, add));
            }
        }

        protected override string SerializeSection(ConfigurationElement parentElement, string name, ConfigurationSaveMode saveMode)
        {
            return Root == null ? null : Root.OuterXml;
        }

        /// <summary>The &lt;add&gt; children of the child element named childName of parent.</summary>
        internal static IEnumerable<XmlElement> Adds(XmlElement parent, string childName)
        {
            XmlElement child = parent == null ? null : parent[childName];
            if (child == null)
            {
                yield break;
            }
            foreach (XmlNode node in child.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                if (element != null && element.Name == "add")
                {
                    yield return element;
                }
            }
        }
    }
}
