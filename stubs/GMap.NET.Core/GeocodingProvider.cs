// Stand-in for GMap.NET.Core's geocoder contract (GMap.NET, not served by any registry here): a provider that
// turns a place name into a point, with the status of the look-up.
namespace GMap.NET
{
    public enum GeoCoderStatusCode
    {
        Unknow,
        G_GEO_SUCCESS,
    }

    public interface GeocodingProvider
    {
        PointLatLng? GetPoint(string keywords, out GeoCoderStatusCode status);
    }
}
