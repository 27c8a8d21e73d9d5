using FENROBEX.Client.Infrastructers.Enums.Overview;
using System;
using System.Xml.Serialization;

namespace FENROBEX.Client.Infrastructers.Data.Workspace.Overview
{
    /// <summary>
    /// Overwiew Windows settings 
    /// </summary>
    [Serializable]
    [XmlType]
    public class OverviewWindowImageDiagram 
    {
        /// <summary>
        /// Parameterless constructor needed by XmlSerializer.
        /// </summary>
        public OverviewWindowImageDiagram()
        {
        }

        /// <summary>
        /// The id is kept as a string so it can be written as an XML attribute.
        /// </summary>
        public OverviewWindowImageDiagram ( Guid id)
        {
            ImageDiagramID = id.ToString();
        }


        /// <summary>
        /// Gets or sets the image diagram id.
        /// </summary>
        /// <value>
        /// The selected id of diagram which is relevant only if Selected Type was set to Image Diagram.
        /// </value>
        [XmlAttribute]
        public string ImageDiagramID { get; set; }

    }
}
