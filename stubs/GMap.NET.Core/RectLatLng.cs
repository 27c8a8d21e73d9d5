// Stand-in for GMap.NET.Core's RectLatLng (GMap.NET, not served by any registry here): a geographic rectangle given by
// its top-left corner (Lat is the top, largest latitude) and its size in degrees.
namespace GMap.NET
{
    public struct RectLatLng
    {
        public RectLatLng(double lat, double lng, double widthLng, double heightLat)
        {
            Lat = lat;
            Lng = lng;
            WidthLng = widthLng;
            HeightLat = heightLat;
        }

        public double Lat { get; set; }

        public double Lng { get; set; }

        public double WidthLng { get; set; }

        public double HeightLat { get; set; }

        public static RectLatLng FromLTRB(double leftLng, double topLat, double rightLng, double bottomLat)
        {
            return new RectLatLng(topLat, leftLng, rightLng - leftLng, topLat - bottomLat);
        }

        public bool Contains(PointLatLng point)
        {
            return Contains(point.Lat, point.Lng);
        }

        public bool Contains(double lat, double lng)
        {
            return lng >= Lng && lng <= Lng + WidthLng && lat <= Lat && lat >= Lat - HeightLat;
        }
    }
}
