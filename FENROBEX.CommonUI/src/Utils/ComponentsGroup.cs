using FENROBEX.CommonUI.Converters;
using FENROBEX.CommonUI.Data;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace FENROBEX.CommonUI.Utils
{
    /// <summary>
    /// Contains components group configuration: which components to present
    /// and feeders configuration 
    /// </summary>
    [Serializable]
    [XmlRoot()]
    public class ComponentsGroup
    {
        /// <summary>
        /// Collection of user's selected components to present
        /// </summary>
        [XmlElement("Component")]
        public List<ComponentConfig> Components { get; set; }

        /// <summary>
        /// Components is never null after construction, so serialization of an empty group writes
        /// no Component elements.
        /// </summary>
        public ComponentsGroup()
        {
            Components = new List<ComponentConfig>();
        }
    }

    /// <summary>
    /// Serilizable class that represent single component config in component group
    /// </summary>
    [Serializable, XmlType]
    public class ComponentConfig
    {
        [XmlAttribute]
        public string CompID { get; set; }

        /// <summary>
        /// The feeder count is kept as a string for XML attribute serialization. The convenience
        /// constructor defaults it to "1".
        /// </summary>
        [XmlAttribute]
        public string FeedersNum { get; set; }

        /// <summary>
        /// A parameterless constructor is required by XmlSerializer.
        /// </summary>
        public ComponentConfig()
        {
        }

        public ComponentConfig(string compID, string feeders = "1")
        {
            CompID = compID;
            FeedersNum = feeders;
        }
    }
}
