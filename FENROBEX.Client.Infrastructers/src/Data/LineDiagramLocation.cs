/*
 * Holds a point on a line diagram, identified by the diagram's ID, with an IsChanged flag that
 * both constructors reset to false. A NaN in either coordinate makes IsEmpty true, and the static
 * Empty value uses NaN for both coordinates and Guid.Empty for the ID.
 */
using System;
using FENROBEX.Client.Infrastructers.ViewModels.Overview;

namespace FENROBEX.Client.Infrastructers.Data
{
    public struct LineDiagramLocation
    {
        public static LineDiagramLocation Empty = new LineDiagramLocation(Guid.Empty, double.NaN, double.NaN);

        public LineDiagramLocation(Guid lineDiagramID, double locationX, double locationY)
            : this()
        {
            this.LocationX = locationX;
            this.LocationY = locationY;
            this.LineDiagramID = lineDiagramID;
            this.IsChanged = false;
        }

        public LineDiagramLocation(Guid lineDiagramID, ComponentLocation location)
            : this()
        {
            // Latitude becomes X and Longitude becomes Y, so latitude 52.1 and longitude 4.3 give
            // (52.1, 4.3).
            this.LocationX = location.Latitude;
            this.LocationY = location.Longitude;
            this.LineDiagramID = lineDiagramID;
            this.IsChanged = false;
        }

        public double LocationX { get; set; }

        public double LocationY { get; set; }

        public Guid LineDiagramID { get; set; }

        public bool IsChanged { get; set; }

        public bool IsEmpty { get { return double.IsNaN(LocationX) || double.IsNaN(LocationY); } }
    }
}
