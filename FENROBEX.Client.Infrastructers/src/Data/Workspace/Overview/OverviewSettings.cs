using FENROBEX.Client.Infrastructers.Enums.Overview;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;

namespace FENROBEX.Client.Infrastructers.Data.Workspace.Overview
{
    /// <summary>
    /// Display settings for the electrical diagram; every property has an initializer, so absent
    /// XML elements keep these values.
    /// </summary>
    public class ElectricalDiagramSettings
    {
        [XmlElement]
        public double FontSize { get; set; } = 2;
        [XmlElement]
        public Color ErrorColor {get;set;} = Colors.Black;
        /// <summary>
        /// RGB 50, 205, 50 is lime green.
        /// </summary>
        [XmlElement]
        public Color ConnectedColor {get;set;} = Color.FromRgb(50, 205, 50);
        [XmlElement]
        public Color EventColor {get;set;} = Colors.Red;

    }

    /// <summary>
    ///    The overview window settings
    /// </summary>
    [Serializable]
    [XmlType]
    public class OverviewSettings 
    {
        /// <summary>
        /// Collections are created up front so that reading them never meets null when the XML has
        /// no matching elements.
        /// </summary>
        public OverviewSettings() 
        {
            Widnows = new List<OverviewWindowSettings>();
            CompnentRTValuesAsCharts = new List<Guid>();
            ElectricalDiagram = new ElectricalDiagramSettings();
        }

        /// <summary>
        /// Gets or sets the component RT values as charts.
        /// </summary>
        /// <value>
        /// The component RT values as charts.
        /// </value>
        [XmlElement]
        public List<Guid> CompnentRTValuesAsCharts { get; set; }

        /// <summary>
        /// Gets or sets the location.
        /// </summary>
        /// <value>
        /// The location.
        /// </value>
        [XmlElement]
        public OverviewWindowGeoMapLocation Location { get; set; }

        /// <summary>
        /// Gets or sets the widnows.
        /// </summary>
        /// <value>
        /// The widnows.
        /// </value>
        [XmlElement]
        public List<OverviewWindowSettings> Widnows { get; set; }
        /// <summary>
        /// Created in the constructor, so it is non-null unless the XML sets it otherwise.
        /// </summary>
        [XmlElement]
        public ElectricalDiagramSettings ElectricalDiagram { get; set; }
    }
}
