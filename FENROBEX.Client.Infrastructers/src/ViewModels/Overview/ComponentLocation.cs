/*
 * Geographic position of a component, where NaN in either coordinate marks an unknown location.
 */
namespace FENROBEX.Client.Infrastructers.ViewModels.Overview
{
    public struct ComponentLocation
    {
        /// <summary>
        /// Takes latitude first, then longitude. The chained this() lets the auto-properties be
        /// assigned inside a struct constructor.
        /// </summary>
        public ComponentLocation(double latitude, double longitute)
            : this()
        {
            this.Longitude = longitute;
            this.Latitude = latitude;
        }

        public double Latitude
        {
            get;
            set;
        }

        public double Longitude
        {
            get;
            set;
        }

        public bool IsEmpty
        {
            get
            {
                return double.IsNaN(Longitude) || double.IsNaN(Latitude);
            }
        }

        /// <summary>
        /// default(ComponentLocation) is (0, 0), not Empty, so IsEmpty is false for it.
        /// </summary>
        public static ComponentLocation Empty = new ComponentLocation(double.NaN, double.NaN);
    }
}
