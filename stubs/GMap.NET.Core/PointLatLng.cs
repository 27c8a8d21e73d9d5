// Stand-in for GMap.NET.Core's PointLatLng (GMap.NET, not served by any registry here): a geographic point.
namespace GMap.NET
{
    public struct PointLatLng
    {
        public PointLatLng(double lat, double lng)
        {
            Lat = lat;
            Lng = lng;
        }

        public double Lat { get; set; }

        public double Lng { get; set; }

        public static bool operator ==(PointLatLng a, PointLatLng b)
        {
            return a.Lat == b.Lat && a.Lng == b.Lng;
        }

        public static bool operator !=(PointLatLng a, PointLatLng b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is PointLatLng other && this == other;
        }

        public override int GetHashCode()
        {
            return Lat.GetHashCode() ^ Lng.GetHashCode();
        }
    }
}
