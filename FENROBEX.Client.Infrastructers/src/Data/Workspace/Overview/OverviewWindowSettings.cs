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
    public class OverviewWindowSettings 
    {
        /// <summary>
        /// -1 stands for no saved zoom; a real zoom level is not negative.
        /// </summary>
        public OverviewWindowSettings()
        {
            GeoZoom = -1;

        }
        /// <summary>
        /// Gets or sets the location.
        /// </summary>
        /// <value>
        /// The location.
        /// </value>
        [XmlElement]
        public OverviewWindowGeoMapLocation Location { get; set; }

        /// <summary>
        /// Gets or sets the geo zoom.
        /// </summary>
        /// <value>
        /// The geo zoom.
        /// </value>
        [XmlAttribute]
        public double GeoZoom { get; set; }

        /// <summary>
        /// Gets or sets the image diagram.
        /// </summary>
        /// <value>
        /// The image diagram.
        /// </value>
        [XmlElement]
        public OverviewWindowImageDiagram ImageDiagram { get; set; }

        /// <summary>
        /// Gets or sets the type of the selected.
        /// </summary>
        /// <value>
        /// The type of the selected.
        /// </value>
        [XmlAttribute]
        public OverviewLocationType LocationType { get; set; }
      
        /// <summary>
        /// Gets or sets the row.
        /// </summary>
        /// <value>
        /// The row.
        /// </value>
        [XmlAttribute]
        public int Row { get; set; }

        /// <summary>
        /// Gets or sets the column.
        /// </summary>
        /// <value>
        /// The column.
        /// </value>
        [XmlAttribute]
        public int Column { get; set; }

        /// <summary>
        /// Gets or sets the row span.
        /// </summary>
        /// <value>
        /// The row span.
        /// </value>
        [XmlAttribute]
        public int RowSpan { get; set; }

        /// <summary>
        /// Gets or sets the column span.
        /// </summary>
        /// <value>
        /// The column span.
        /// </value>
        [XmlAttribute]
        public int ColumnSpan { get; set; }

        /// <summary>
        /// Free text kept separately from the LocationType enum value.
        /// </summary>
        [XmlAttribute]
        public string SelectedType { get; set; }
    }
}
