// Stand-in for GMap.NET.Core's GMapProvider (GMap.NET, not served by any registry here): the base of the map tile
// providers.
namespace GMap.NET.MapProviders
{
    public abstract class GMapProvider
    {
    }
}
