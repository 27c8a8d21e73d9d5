using FENROBEX.Client.Infrastructers.Enums.Overview;
using System;
using System.Windows;
using System.Xml.Serialization;

namespace FENROBEX.Client.Infrastructers.Data.Workspace.Overview
{
    /// <summary>
    /// The overview window location inside the geo map
    /// </summary>
    [Serializable]
    [XmlType]
    public class OverviewWindowGeoMapLocation
    {
        /// <summary>
        /// Parameterless constructor needed by XmlSerializer.
        /// </summary>
        public OverviewWindowGeoMapLocation()
        {
        }
        /// <summary>
        /// Argument order is longitude first, then latitude, the reverse of the usual lat/long
        /// order.
        /// </summary>
        public OverviewWindowGeoMapLocation(double longitude, double latitude)
        {
            Longitude = longitude;
            Latitude = latitude;
        }

        /// <summary>
        /// Gets or sets the longitude.
        /// </summary>
        /// <value>
        /// The longitude.
        /// </value>
        [XmlAttribute]
        public double Longitude { get; set; }

        /// <summary>
        /// Gets or sets the latitude.
        /// </summary>
        /// <value>
        /// The latitude.
        /// </value>
        [XmlAttribute]
        public double Latitude { get; set; }

    }
}
