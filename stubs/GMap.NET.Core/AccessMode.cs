// Stand-in for GMap.NET.Core's AccessMode (GMap.NET, not served by any registry here): where the map control may take
// its tiles from.
namespace GMap.NET
{
    public enum AccessMode
    {
        ServerOnly,
        ServerAndCache,
        CacheOnly,
    }
}
