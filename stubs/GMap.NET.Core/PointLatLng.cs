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
    }
}
